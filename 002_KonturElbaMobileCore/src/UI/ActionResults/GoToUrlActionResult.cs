using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    /// <summary>
    /// Opens a URL, given at once or fetched lazily through a delegate; exactly one of Url and
    /// GetUrlDelegate is set, depending on the constructor. With ShouldRemoveAuthorizationPage the
    /// URL is a login to the web that leads on to the page: once it has, the app's browser keeps
    /// no way back to the login.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GoToUrlActionResult : IActionResult
    {
        public GoToUrlActionResult(string url, bool openInApp = true, bool skipCurrentScreen = false, bool shouldRemoveAuthorizationPage = false)
        {
            ShouldRemoveAuthorizationPage = shouldRemoveAuthorizationPage;
            Url = url;
            OpenInApp = openInApp;
            SkipCurrentScreen = skipCurrentScreen;
        }

        public string Url { get; private set; }

        /// <summary>
        /// Use when the URL needs an async call; the executor awaits the delegate.
        /// </summary>
        public GoToUrlActionResult(Func<Task<string>> getUrlDelegate, bool openInApp = true, bool skipCurrentScreen = false, bool shouldRemoveAuthorizationPage = false)
        {
            ShouldRemoveAuthorizationPage = shouldRemoveAuthorizationPage;
            GetUrlDelegate = getUrlDelegate;
            OpenInApp = openInApp;
            SkipCurrentScreen = skipCurrentScreen;
        }
        public Func<Task<string>> GetUrlDelegate { get; private set; }
        public bool OpenInApp { get; }
        public bool SkipCurrentScreen { get; }
        public bool ShouldRemoveAuthorizationPage { get; }
    }
}
