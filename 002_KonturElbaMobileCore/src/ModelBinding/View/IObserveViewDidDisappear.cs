/*
 * Hook called with a ViewContext when the view did disappear.
 */
namespace Kontur.Elba.Mobile.Core.ModelBinding.View
{
    public interface IObserveViewDidDisappear
    {
        void OnViewDidDisappear(ViewContext context);
    }
}
