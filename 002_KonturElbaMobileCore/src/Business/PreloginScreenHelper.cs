/*
 * Builds navigation results that open the PreloginViewModel screen, either pushed onto the history
 * or with the history reset.
 */
using System;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.Core.Business
{
    public class PreloginScreenHelper
    {
        public static readonly Type ModelType = typeof(PreloginViewModel);

        public IActionResult GoToFullscreeen()
        {
            return new GoToFullscreenActionResult(ModelType, ScreenHistory.Push, null);
        }

        public IActionResult GoToFullscreeenAndReset()
        {
            // The reset variant clears history, so the user cannot navigate back past this screen.
            return new GoToFullscreenActionResult(ModelType, ScreenHistory.Reset, null);
        }
        
        /// <summary>
        /// Returns a plain, not fullscreen, navigation result that resets history and optionally
        /// carries an alert.
        /// </summary>
        public GoToActionResult GoToAndReset(AlertData alertData = null)
        {
            return new GoToActionResult(ModelType, ScreenHistory.Reset, alertData);
        }
    }
}
