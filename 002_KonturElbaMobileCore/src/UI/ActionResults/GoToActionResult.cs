/*
 * Asks for navigation to the screen of a view model type, with a history mode and optional initial
 * data.
 */
using System;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class GoToActionResult : IActionResult
    {
        /// <summary>
        /// The history mode defaults to Push and the data defaults to null.
        /// </summary>
        public GoToActionResult(Type targetViewModelType, ScreenHistory screenHistory = ScreenHistory.Push, object data = null)
        {
            ScreenHistory = screenHistory;
            Data = data;
            TargetViewModel = targetViewModelType;
        }

        /// <summary>
        /// The data the target screen is initialized with, given as its model.
        /// </summary>
        public GoToActionResult(Type targetViewModelType, object model, ScreenHistory screenHistory = ScreenHistory.Push)
            : this(targetViewModelType, screenHistory, model)
        {
        }

        /// <summary>
        /// Settable after construction, unlike Data and TargetViewModel.
        /// </summary>
        public ScreenHistory ScreenHistory { get; set; }

        public object Data { get; private set; }
        public Type TargetViewModel { get; private set; }
        /// <summary>
        /// False unless it is set with an initializer or afterwards.
        /// </summary>
        public bool ForceScreenOpening { get; set; }
    }
}
