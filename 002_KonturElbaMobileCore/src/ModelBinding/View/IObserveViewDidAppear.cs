/*
 * Hook called with a ViewContext when the view did appear.
 */
namespace Kontur.Elba.Mobile.Core.ModelBinding.View
{
    public interface IObserveViewDidAppear
    {
        void OnViewDidAppear(ViewContext context);
    }
}
