using System;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// Opens and closes the platform screens of view models.
    /// </summary>
    public interface IScreenNavigator
    {
        /// <summary>
        /// Opens the screen of the view model: historyAction says how the history changes, data is its input, callback
        /// gets its output when it closes (a modal page's, or any page's with isModal). forBackPressed closes the current
        /// screen as the back button does (its own callback runs); hideAllNotFullscreenOverlays closes the dialogs over
        /// the current screen first; remainOverlays keeps a fullscreen overlay (the PIN lock) over the new screen.
        /// </summary>
        void GoTo(Type targetViewModelType, ScreenHistory historyAction = ScreenHistory.Push, object data = null,
            Action<object> callback = null, bool isFullscreen = false, bool firstStart = false,
            bool forceScreenOpening = false, bool animation = true, bool isModal = false, bool forBackPressed = false,
            bool remainOverlays = false, bool hideAllNotFullscreenOverlays = false);

        /// <summary>The same, under the names its other callers give the history and the input.</summary>
        void GoTo(Type targetViewModelType, ScreenHistory history, object dataSource);

        void Close();

        void GoToTab(Type tabViewModel);

        void CloseCurrentAndPreviousScreens(int actionResultSkipScreens);

        void GotoDashboardAndShowAlert(string userExceptionText);
    }
}
