using System;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// Opens a URL in the app's browser screen or outside the app.
    /// </summary>
    public interface IUrlOpener
    {
        void OpenUrl(string url, bool clearTask = false, bool openInApp = true, bool skipCurrentScreen = false, bool removeAuthorizationPage = false);

        Task OpenUrl(Func<Task<string>> getUrlDelegate, bool clearTask = false, bool openInApp = true, bool skipCurrentScreen = false, bool removeAuthorizationPage = false);
    }
}
