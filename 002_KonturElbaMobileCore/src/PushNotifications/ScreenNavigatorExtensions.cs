using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    /// <summary>
    /// Opens a screen by the type of its view model.
    /// </summary>
    public static class ScreenNavigatorExtensions
    {
        public static void GoTo<TViewModel>(this IScreenNavigator screenNavigator, ScreenHistory history = ScreenHistory.Push, object data = null)
        {
            screenNavigator.GoTo(typeof(TViewModel), history, data);
        }

        public static void GoToTab<TViewModel>(this IScreenNavigator screenNavigator)
        {
            screenNavigator.GoToTab(typeof(TViewModel));
        }
    }
}
