/*
 * Decides whether the demo-mode notice is shown and what it says for a given block mode. A tap on
 * the notice's link text becomes a push of the registration screen.
 */
using System;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business
{
    public class DemoRegistrationBlockHelper
    {
        private readonly IInstallationHistory installationHistory;

        public DemoRegistrationBlockHelper(IInstallationHistory installationHistory)
        {
            this.installationHistory = installationHistory;
        }

        public bool GetBlockVisibility(DemoRegistrationBlockMode mode)
        {
            // The block is visible only in demo mode and only when the mode is not Hidden.
            return installationHistory.DemoMode && mode != DemoRegistrationBlockMode.Hidden;
        }

        public string GetBlockText(DemoRegistrationBlockMode mode)
        {
            // Hidden yields an empty string, and unlisted enum values throw. Only the Long text
            // carries the anchor whose phrase GoToRegistrationIfNeed looks for.
            switch (mode)
            {
                case DemoRegistrationBlockMode.Hidden:
                    return "";
                case DemoRegistrationBlockMode.Short:
                    return "Вы в демоверсии, изменения не\u00A0сохранятся.";
                case DemoRegistrationBlockMode.Long:
                    return "Вы в демоверсии, изменения не\u00A0сохранятся. Начать вести свою бухгалтерию можно на\u00A0<a href=#>бесплатном периоде.</a>";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public IActionResult GoToRegistrationIfNeed(string text)
        {
            // The match is by substring, so any text containing this phrase opens registration;
            // any other text gives NoActionResult.
            if (text.Contains("бесплатном периоде"))
            {
                return new GoToFullscreenActionResult(typeof(RegistrationViewModel), ScreenHistory.Push);
            }

            return new NoActionResult();
        }

        /// <summary>
        /// Unlike GoToRegistrationIfNeed, this pushes the registration screen unconditionally and
        /// needs no instance.
        /// </summary>
        public static IActionResult GoToRegistration()
        {
            return new GoToFullscreenActionResult(typeof(RegistrationViewModel), ScreenHistory.Push);
        }
    }
}
