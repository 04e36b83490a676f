/*
 * Hook called with a ViewContext when the view will disappear.
 */
namespace Kontur.Elba.Mobile.Core.ModelBinding.View
{
    public interface IObserveViewWillDisappear
    {
        void OnViewWillDisappear(ViewContext context);
    }
}
