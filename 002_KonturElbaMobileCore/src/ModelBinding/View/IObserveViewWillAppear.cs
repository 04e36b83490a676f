/*
 * Hook called with a ViewContext when the view will appear.
 */
namespace Kontur.Elba.Mobile.Core.ModelBinding.View
{
    public interface IObserveViewWillAppear
    {
        void OnViewWillAppear(ViewContext context);
    }
}
