/*
 * Treats an alert button as asynchronous exactly when it has an asynchronous click handler set.
 */
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class ButtonForAlertHelpers
    {
        public static bool IsAsync(this ButtonForAlert button)
        {
            return button.AsyncOnClick != null;
        }
    }
}
