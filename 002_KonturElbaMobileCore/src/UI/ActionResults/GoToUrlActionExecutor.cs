/*
 * Opens the URL of a GoToUrlActionResult through IUrlOpener, either directly or by first awaiting
 * a URL-producing delegate.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class GoToUrlActionExecutor : IActionResultExecutor<GoToUrlActionResult>
    {
        private readonly IUrlOpener urlOpener;

        public GoToUrlActionExecutor(IUrlOpener urlOpener)
        {
            this.urlOpener = urlOpener;
        }

        /// <summary>
        /// Callers cannot await this async void method, so the result returns before a
        /// delegate-supplied URL has been fetched.
        /// </summary>
        public async void Execute(GoToUrlActionResult actionResult)
        {
            // The delegate takes precedence whenever it is set; otherwise the fixed Url is used.
            // In both branches the second argument is false.
            if (actionResult.GetUrlDelegate == null)
            {
                urlOpener.OpenUrl(actionResult.Url, false, actionResult.OpenInApp, actionResult.SkipCurrentScreen, actionResult.ShouldRemoveAuthorizationPage);
            }
            else
            {
                await urlOpener.OpenUrl(actionResult.GetUrlDelegate, false, actionResult.OpenInApp, actionResult.SkipCurrentScreen, actionResult.ShouldRemoveAuthorizationPage);
            }
        }
    }
}
