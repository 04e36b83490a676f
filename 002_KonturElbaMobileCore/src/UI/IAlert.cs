/*
 * Alert contract in two forms: ShowAsync returns a task of IActionResult and takes every option,
 * while Show returns nothing and defaults everything after mainButtonIsDestructive.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// The platform's alert dialog.
    /// </summary>
    public interface IAlert
    {
        Task<IActionResult> ShowAsync(AlertData data, ButtonForAlert mainAlertButton, bool mainButtonIsDestructive,
            bool hideButtonIsDestructive, ButtonForAlert hideAlertButton,
            Func<IActionResult> onDissmissAction, bool iosLeftAlignedMiniText,
            bool boldOnMainButtonOnIos,
            ButtonForAlert secondButton = null);

        /// <summary>
        /// Here the callback is named onFinishWithResult, and there is no left-aligned mini text
        /// option.
        /// </summary>
        void Show(AlertData data, ButtonForAlert mainAlertButton, bool mainButtonIsDestructive,
            bool hideButtonIsDestructive = false, ButtonForAlert hideAlertButton = null, Func<IActionResult> onFinishWithResult = null,
            bool boldMainButtonOnIos = false, ButtonForAlert secondButton = null);
    }
}
