/*
 * Carries the combobox modal's setup. Items maps each group name to its choices, a single key
 * meaning an ungrouped list, and Title defaults to empty.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
    public class ComboboxViewModelInputData<TData>
    {
        public Dictionary<string, ComboboxDataWrap<TData>[]> Items { get; set; }
        public string Title { get; set; }
        public Func<TData, IActionResult> SpecialReactionOnSelect { get; set; }
        public object AnyAdditionalObject;

        public ComboboxViewModelInputData()
        {
            Title = string.Empty;
        }
    }
}
