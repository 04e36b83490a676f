/*
 * Handles closing a screen and dismissing a modal in the same way: each posts the navigator's
 * Close to the UI thread. Neither method reads its action result, so any data it carries is
 * ignored.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class CloseScreenActionExecutor : IActionResultExecutor<CloseScreenActionResult>,
                                             IActionResultExecutor<DismissModalActionResult>
    {
        private readonly IScreenNavigator screenNavigator;
        private readonly IUiThread uiThread;

        public CloseScreenActionExecutor(IScreenNavigator screenNavigator, IUiThread uiThread)
        {
            this.screenNavigator = screenNavigator;
            this.uiThread = uiThread;
        }

        public void Execute(CloseScreenActionResult actionResult)
        {
            uiThread.Invoke(() => { screenNavigator.Close(); });
        }

        public void Execute(DismissModalActionResult actionResult)
        {
            uiThread.Invoke(() => { screenNavigator.Close(); });
        }
    }
}
