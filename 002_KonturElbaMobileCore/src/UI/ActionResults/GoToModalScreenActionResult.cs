/*
 * Asks for a modal screen for a view model type, passing it input and a callback.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    [ExcludeFromCodeCoverage]
    public class GoToModalScreenActionResult : IActionResult
    {
        public Type TargetViewModel { get; }
        public object Input { get; }
        /// <summary>
        /// Receives the modal's output as an untyped object.
        /// </summary>
        public Action<object> Callback { get; }

        public GoToModalScreenActionResult(Type targetViewModel, object input, Action<object> callback)
        {
            Input = input;
            Callback = callback;
            TargetViewModel = targetViewModel;
        }
    }
}
