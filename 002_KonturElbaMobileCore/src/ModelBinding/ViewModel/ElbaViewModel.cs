/*
 * Base class for screen view models. It carries per-screen settings that subclasses may override
 * (DemoRegistrationBlockMode, Title, CanPinCoded) and the validation rules for the screen. It also
 * provides static factories that build navigation action results. Each factory records the target
 * view model type and, where given, the input data, the screen history mode and a callback that
 * receives the modal's result. The generic constraints make the compiler check that a target
 * accepts the data type passed to it.
 */
using System;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.ModelBinding.ViewModel
{
    public abstract class ElbaViewModel
    {
        public virtual DemoRegistrationBlockMode DemoRegistrationBlockMode { get { return DemoRegistrationBlockMode.Long; } }

        public virtual string Title { get; set; }

        public virtual bool CanPinCoded { get { return true; } }

        /// <summary>
        /// Must be assigned before AssertValidation is called, because that method calls it without
        /// a null check.
        /// </summary>
        public ValidationRules validation { get; set; }

        protected void AssertValidation()
        {
            validation.AssertValidation();
        }

        /// <summary>
        /// The IInitableModel&lt;TData&gt; constraint ties the data to a screen that can be
        /// initialised with it. Passing the wrong data type is then a compile error, not a runtime
        /// one.
        /// </summary>
        public static GoToActionResult GoTo<TViewModel, TData>(
            TData data,
            ScreenHistory screenHistory = ScreenHistory.Push)
            where TViewModel : ElbaViewModel, IInitableModel<TData>
        {
            return new GoToActionResult(typeof(TViewModel), screenHistory, data);
        }

        public static GoToFullscreenActionResult GoToFullscreen<TViewModel>(
    ScreenHistory screenHistory = ScreenHistory.Push)
    where TViewModel : ElbaViewModel
        {
            // Passes null data explicitly. The two-argument overload takes the screen type and
            // history mode only.
            return new GoToFullscreenActionResult(typeof(TViewModel), screenHistory, null);
        }

        /// <summary>
        /// Wraps the typed callback in an object callback. The as cast means a result of any other
        /// type reaches the callback as null, not as an exception.
        /// </summary>
        public static GoToModalScreenActionResult GoToAutocomplete<TItem>(
            AutocompleteViewModelInputData<TItem> input, Action<AutocompleteResult<TItem>> callback) where TItem:IAutocompleteSourceItem<TItem>
        {
            return new GoToModalScreenActionResult(typeof(AutocompleteViewModel<TItem>), input,
                x =>
                {
                    var result = x as AutocompleteResult<TItem>;
                    callback(result);
                } );
        }

        public static GoToModalScreenActionResult GoToAutocompleteFullScreen<TItem>(
            AutocompleteViewModelInputData<TItem> input, Action<AutocompleteResult<TItem>> callback) where TItem: IAutocompleteSourceItem<TItem>
        {
            // The declared return type is GoToModalScreenActionResult, so
            // GoToModalFullScreenActionResult is assignable to it. Callers get the base type
            // unless they cast.
            return new GoToModalFullScreenActionResult(typeof(AutocompleteViewModel<TItem>), input,
                x =>
                    {
                    var result = x as AutocompleteResult<TItem>;
                        callback(result);
                });
        }

        public static GoToFullscreenActionResult GoToFullscreen<TViewModel, TData>(
            TData data,
            ScreenHistory screenHistory = ScreenHistory.Push)
            where TViewModel : ElbaViewModel, IInitableModel<TData>
        {
            return new GoToFullscreenActionResult(typeof(TViewModel), screenHistory, data);
        }

        public static GoToActionResult GoTo<TViewModel>(ScreenHistory screenHistory = ScreenHistory.Push)
            where TViewModel : ElbaViewModel
        {
            return new GoToActionResult(typeof(TViewModel), screenHistory);
        }

        public static GoToModalScreenActionResult GoToModal<TViewModel, TInput>(TInput input, Action<object> callback)
            where TViewModel : ElbaViewModel, IInitableModel<TInput>, IModalPage
        {
            return new GoToModalScreenActionResult(typeof(TViewModel), input, callback);
        }

        /// <summary>
        /// Same inputs as GoToModal with input, but it yields a PresentModalScreenActionResult, so
        /// the executor can handle the two kinds differently.
        /// </summary>
        public static PresentModalScreenActionResult PresentModal<TViewModel, TInput>(TInput input, Action<object> callback)
            where TViewModel : ElbaViewModel, IInitableModel<TInput>, IModalPage
        {
            return new PresentModalScreenActionResult(typeof(TViewModel), input, callback);
        }

        public static IActionResult
            GoToModalFullScreen<TViewModel, TInput>(TInput input, Action<object> callback)
            where TViewModel : ElbaViewModel, IInitableModel<TInput>, IModalPage
        {
            // Builds a full-screen modal result and returns it as a plain action result, so a caller
            // can hand it to Task.FromResult as the Task<IActionResult> its screen returns.
            return new GoToModalFullScreenActionResult(typeof(TViewModel), input, callback);
        }

        /// <summary>
        /// For modal screens that take no input: null is passed as the input, and the non-generic
        /// IInitableModel constraint applies.
        /// </summary>
        public static GoToModalScreenActionResult GoToModal<TViewModel>(Action<object> callback)
            where TViewModel : ElbaViewModel, IInitableModel, IModalPage
        {
            return new GoToModalScreenActionResult(typeof(TViewModel), null, callback);
        }

        public static CloseScreenActionResult Close()
        {
            return new CloseScreenActionResult();
        }

        /// <summary>
        /// Wraps the exception in an action result, so a screen can return a failure through the
        /// same path as navigation.
        /// </summary>
        public static ExceptionActionResult Rethrow(Exception exception)
        {
            return new ExceptionActionResult(exception);
        }
    }
}
