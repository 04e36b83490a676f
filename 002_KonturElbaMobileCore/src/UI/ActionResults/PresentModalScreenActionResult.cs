/*
 * Asks for a modal screen to be presented, with input and a callback. It is a separate type from
 * GoToModalScreenActionResult rather than a subclass, so it is handled separately.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    [ExcludeFromCodeCoverage]
    public class PresentModalScreenActionResult : IActionResult
    {
        public Type TargetViewModel { get; }
        public object Input { get; }
        public Action<object> Callback { get; }

        public PresentModalScreenActionResult(Type targetViewModel, object input, Action<object> callback)
        {
            Input = input;
            Callback = callback;
            TargetViewModel = targetViewModel;
        }
    }
}
