/*
 * Executes five navigation action results. Each one first checks the target model against the API
 * restrictions and then calls ScreenNavigator.GoTo. Plain and fullscreen navigation pass the
 * requested screen history, data and force-opening flag, and fullscreen also sets isFullscreen.
 * The three modal variants share one body: they always use ScreenHistory.None, pass Input instead
 * of Data, and route the screen's returned data to the result's Callback.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class GoToActionExecutor : IActionResultExecutor<GoToActionResult>,
        IActionResultExecutor<GoToModalScreenActionResult>,
        IActionResultExecutor<PresentModalScreenActionResult>,
        IActionResultExecutor<GoToFullscreenActionResult>,
        IActionResultExecutor<GoToModalFullScreenActionResult>
    {
        private readonly ScreenNavigator screenNavigator;
        private readonly ApplicationApiRestrictionsProvider applicationApiRestrictionsProvider;

        public GoToActionExecutor(ScreenNavigator screenNavigator, ApplicationApiRestrictionsProvider applicationApiRestrictionsProvider)
        {
            this.screenNavigator = screenNavigator;
            this.applicationApiRestrictionsProvider = applicationApiRestrictionsProvider;
        }

        public void Execute(GoToActionResult actionResult)
        {
            // The restriction check comes first, so GoTo is reached only after it returns
            // normally.
            applicationApiRestrictionsProvider.CheckModelApiRestriction(actionResult.TargetViewModel);
            screenNavigator.GoTo(
                actionResult.TargetViewModel, actionResult.ScreenHistory,
                actionResult.Data,
                forceScreenOpening: actionResult.ForceScreenOpening);
        }

        public void Execute(GoToFullscreenActionResult actionResult)
        {
            applicationApiRestrictionsProvider.CheckModelApiRestriction(actionResult.TargetViewModel);
            screenNavigator.GoTo(
                actionResult.TargetViewModel,
                actionResult.ScreenHistory,
                actionResult.Data,
                isFullscreen: true,
                forceScreenOpening: actionResult.ForceScreenOpening);
        }

        public void Execute(GoToModalFullScreenActionResult actionResult)
        {
            applicationApiRestrictionsProvider.CheckModelApiRestriction(actionResult.TargetViewModel);
            // Modal navigation keeps no screen history; the lambda hands whatever data the closed
            // screen returns to the caller's Callback.
            screenNavigator.GoTo(
                actionResult.TargetViewModel,
                ScreenHistory.None,
                actionResult.Input,
                data => actionResult.Callback(data));
        }

        /// <summary>
        /// This body is the same as the modal fullscreen variant: no history, Input as data, and
        /// the result is returned through Callback.
        /// </summary>
        public void Execute(PresentModalScreenActionResult actionResult)
        {
            applicationApiRestrictionsProvider.CheckModelApiRestriction(actionResult.TargetViewModel);
            screenNavigator.GoTo(
                actionResult.TargetViewModel,
                ScreenHistory.None,
                actionResult.Input,
                data => actionResult.Callback(data));
        }

        /// <summary>
        /// Same steps as the other modal variants; only the action result type differs.
        /// </summary>
        public void Execute(GoToModalScreenActionResult actionResult)
        {
            applicationApiRestrictionsProvider.CheckModelApiRestriction(actionResult.TargetViewModel);
            screenNavigator.GoTo(
                actionResult.TargetViewModel,
                ScreenHistory.None,
                actionResult.Input,
                data => actionResult.Callback(data));
        }
    }
}
