/*
 * Asks for a named screen of the app's system settings.
 */
using System.Diagnostics.CodeAnalysis;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    [ExcludeFromCodeCoverage]
    public class GoToAppSettingsActionResult : IActionResult
    {
        /// <summary>
        /// Aliases share values, so there are only three distinct screens: Notifications,
        /// Permissions (alias Self, ApplicationDetailsSettings) and TouchId (alias Biometric).
        /// </summary>
        public enum SettingsScreen
        {
            Notifications, 
            Notification = Notifications,
            Permissions, 
            Self = Permissions,
            ApplicationDetailsSettings = Permissions,
            TouchId,
            Biometric = TouchId
        }

        public GoToAppSettingsActionResult(SettingsScreen screen)
        {
            Screen = screen;
        }

        public SettingsScreen Screen { get; }
    }
}
