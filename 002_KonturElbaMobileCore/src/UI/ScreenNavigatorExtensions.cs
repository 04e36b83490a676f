/*
 * Generic shortcuts that pass typeof(TViewModel) to IScreenNavigator, so only ElbaViewModel
 * subclasses compile; GoTo defaults to ScreenHistory.Push with no data, and GoToTab passes the
 * type alone.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// Navigation by view model type argument instead of a Type value.
    /// </summary>
    public static class ScreenNavigatorExtensions
    {
        public static void GoTo<TViewModel>(this IScreenNavigator screenNavigator, ScreenHistory screenHistory = ScreenHistory.Push, object data = null)
            where TViewModel : ElbaViewModel
        {
            screenNavigator.GoTo(typeof(TViewModel), screenHistory, data);
        }

        public static void GoToTab<TViewModel>(this IScreenNavigator screenNavigator)
            where TViewModel : ElbaViewModel
        {
            screenNavigator.GoToTab(typeof(TViewModel));
        }
    }
}
