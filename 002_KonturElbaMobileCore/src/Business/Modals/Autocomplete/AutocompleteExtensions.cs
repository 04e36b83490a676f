/*
 * Opens the autocomplete modal from any ElbaViewModel. It returns a navigation result naming
 * AutocompleteViewModel<TItem> and the given input, and casts the modal's untyped output back to
 * AutocompleteResult<TItem> before calling the callback.
 */
using System;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete
{
    public static class AutocompleteExtensions
    {
        public static GoToModalScreenActionResult GoToAutocomplete<TItem>(
            this ElbaViewModel model, 
            AutocompleteViewModelInputData<TItem> input, 
            Action<AutocompleteResult<TItem>> callback) where TItem : IAutocompleteSourceItem<TItem>
        {
            return new GoToModalScreenActionResult(typeof(AutocompleteViewModel<TItem>), input, x => callback((AutocompleteResult<TItem>)x));
        }
    }
}
