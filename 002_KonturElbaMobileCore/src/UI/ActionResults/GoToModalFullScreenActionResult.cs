/*
 * A modal-screen result whose distinct type marks it for full-screen display.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    [ExcludeFromCodeCoverage]
    public class GoToModalFullScreenActionResult : GoToModalScreenActionResult
    {
        public GoToModalFullScreenActionResult(Type targetViewModel, object input, Action<object> callback) : base(targetViewModel, input, callback)
        {
        }
    }
}
