/*
 * A GoToActionResult whose distinct type marks the target for full-screen display.
 */
using System;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class GoToFullscreenActionResult : GoToActionResult
    {
        public GoToFullscreenActionResult(Type targetViewModelType, ScreenHistory screenHistory = ScreenHistory.Push, object data = null)
            : base(targetViewModelType, screenHistory, data)
        {
        }
    }
}
