using System;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// Opens and closes the platform screens of view models.
    /// </summary>
    public interface IScreenNavigator
    {
        void GoTo(Type targetViewModelType, ScreenHistory screenHistory, object nextData = null,
            Action<object> continuation = null, bool workWithFullscreen = false, bool firstStart = false,
            bool forceScreenOpening = false, bool animation = true);

        void Close();

        void GoToTab(Type tabViewModel);

        void CloseCurrentAndPreviousScreens(int actionResultSkipScreens);

        void GotoDashboardAndShowAlert(string userExceptionText);
    }
}
