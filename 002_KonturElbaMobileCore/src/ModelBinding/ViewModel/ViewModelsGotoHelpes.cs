/*
 * Static factories for navigation action results that can be used outside a view model. Each one
 * records the target screen type, the history mode and any input data. Generic constraints check
 * at compile time that the target view model accepts the data.
 */
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.ModelBinding.ViewModel
{
    public class ViewModelsGotoHelpes
    {
        public static GoToActionResult GoTo<TViewModel, TData>(
            TData data,
            ScreenHistory screenHistory = ScreenHistory.Push)
            where TViewModel : ElbaViewModel, IInitableModel<TData>
        {
            return new GoToActionResult(typeof(TViewModel), screenHistory, data);
        }

        public static GoToActionResult GoTo<TViewModel>(ScreenHistory screenHistory = ScreenHistory.Push)
            where TViewModel : ElbaViewModel
        {
            return new GoToActionResult(typeof(TViewModel), screenHistory);
        }

        public static GoToFullscreenActionResult GoToFullscreen<TViewModel>(
            ScreenHistory screenHistory = ScreenHistory.Push)
            where TViewModel : ElbaViewModel
        {
            // Uses the constructor without data, unlike ElbaViewModel.GoToFullscreen, which passes
            // null explicitly.
            return new GoToFullscreenActionResult(typeof(TViewModel), screenHistory);
        }

        public static GoToFullscreenActionResult GoToFullscreen<TViewModel, TData>(
            TData data,
            ScreenHistory screenHistory = ScreenHistory.Push)
            where TViewModel : ElbaViewModel, IInitableModel<TData>
        {
            return new GoToFullscreenActionResult(typeof(TViewModel), screenHistory, data);
        }

        /// <summary>
        /// The screen is the view model that declares TData: each screen's InitData is nested in it.
        /// </summary>
        public static GoToFullscreenActionResult GoToFullscreen<TData>(
            TData data,
            ScreenHistory screenHistory = ScreenHistory.Push)
            where TData : class
        {
            // Example: for data of type SomeViewModel.InitData, the target is SomeViewModel. A
            // TData that is not nested has a null DeclaringType, so the result then has no target
            // type.
            return new GoToFullscreenActionResult(typeof(TData).DeclaringType, screenHistory, data);
        }
    }
}
