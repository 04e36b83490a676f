/*
 * Drives a combobox modal that picks one wrapped value from groups keyed by string. Init flattens
 * the groups into Items and, when there is more than one group, also fills Grouped for a grouped
 * list. SelectItem and ForceSelectItem record the choice and close the screen, and Output then
 * reports the chosen data and the NeedSave flag as a ComboboxResult. A force-selected item
 * outranks the Selected flags in Output and is cleared once it has been reported.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
    public class ComboboxViewModel<TData> : ElbaViewModel, IModalPage, IInitableModel<ComboboxViewModelInputData<TData>>
    {
        /// <summary>
        /// Filled only when the input has more than one key; stays empty for a single ungrouped
        /// list.
        /// </summary>
        public ObservableCollection<GroupedComboboxDataWrap<string, TData>> Grouped = new ObservableCollection<GroupedComboboxDataWrap<string, TData>>();
        public readonly OrganizationScope OrganizationScope;
        private readonly IScreenNavigator screenNavigator;
        private ComboboxDataWrap<TData> forceSavedItem;
        private string title;
        public bool HasGrouping;
        private Func<TData, IActionResult> specialReactionOnSelect;

        public ComboboxViewModel(OrganizationScope organizationScope, IScreenNavigator screenNavigator)
        {
            OrganizationScope = organizationScope;
            this.screenNavigator = screenNavigator;
        }

        private bool ForceNeedSave { get; set; }
        public override string Title => title;
        public object AnyAdditionalObject { get; set; }

        public ComboboxDataWrap<TData>[] Items { get; private set; }

        /// <summary>
        /// SingleOrDefault returns null when no item is Selected and throws when more than one is.
        /// </summary>
        public ComboboxDataWrap<TData> SelectedItem => Items.SingleOrDefault(x => x.Selected);

        private bool NeedSave { get; set; }

        /// <summary>
        /// Makes Output report NeedSave even if the user closes without picking.
        /// </summary>
        public void SetSourceItemsChanged()
        {
            NeedSave = true;
        }

        public void Init(ComboboxViewModelInputData<TData> inputData)
        {
            specialReactionOnSelect = inputData.SpecialReactionOnSelect;
            Grouped.Clear();
            // A single key means no grouping. That group must be non-empty, because Last() throws
            // on an empty array.
            if (inputData.Items.Keys.Count == 1)
            {
                HasGrouping = false;
                Items = inputData.Items[inputData.Items.Keys.First()].ToArray();
                Items.Last().LastItem = true;
            }
            else
            {
                // Items concatenates all groups in dictionary order. Empty groups add nothing to
                // Items and are left out of Grouped.
                HasGrouping = true;
                Items = inputData.Items.SelectMany(d => d.Value).ToArray();
                foreach (var group in inputData.Items.Keys)
                {
                    var toList = inputData.Items[group].ToList();
                    if (toList.Count > 0)
                    {
                        toList.Last().LastItem = true;
                        // Grouped holds the same wrapper objects as Items, so Selected flags set
                        // through Items show up in the grouped list too.
                        Grouped.Add(new GroupedComboboxDataWrap<string, TData>(group, inputData.Items[group].ToList()));
                    }
                }
            }
            NeedSave = false;
            title = inputData.Title;
            AnyAdditionalObject = inputData.AnyAdditionalObject;
        }

        /// <summary>
        /// Bypasses the Selected flags and specialReactionOnSelect; Output returns this item's data
        /// once, then forgets it.
        /// </summary>
        public IActionResult ForceSelectItem(ComboboxDataWrap<TData> newValue)
        {
            forceSavedItem = newValue;
            NeedSave = true;
            ForceNeedSave = true;
            return new CloseScreenActionResult();
        }

        /// <summary>
        /// Closes through the navigator directly instead of relying on the returned action result.
        /// </summary>
        public void ForceSelectItemAndClose(ComboboxDataWrap<TData> newValue)
        {
            ForceSelectItem(newValue);
            screenNavigator.Close();
        }

        /// <summary>
        /// Matches by Data.Equals rather than by wrapper reference. For example, a fresh wrapper
        /// holding the same data as the third item marks the third item Selected and clears all
        /// others.
        /// </summary>
        public IActionResult SelectItem(ComboboxDataWrap<TData> newValue)
        {
            foreach (var item in Items)
                item.Selected = item.Data.Equals(newValue.Data);

            // A special reaction replaces the close, and NeedSave is left as it was.
            if (specialReactionOnSelect != null)
            {
                var selectedItem = Items.SingleOrDefault(x => x.Selected);
                if (selectedItem != null)
                    return specialReactionOnSelect(selectedItem.Data);
            }
            NeedSave = true;
            return new CloseScreenActionResult();
        }

        public object Output()
        {
            if (forceSavedItem != null)
            {
                var data = forceSavedItem.Data;
                forceSavedItem = null;
                return new ComboboxResult<TData>(NeedSave, data);
            }
            // With nothing selected, Output falls back to the first item, which requires Items to
            // be non-empty.
            var selectedItem = Items.SingleOrDefault(x => x.Selected) ?? Items.First();
            return new ComboboxResult<TData>(NeedSave, selectedItem.Data);
        }
    }

    public class GroupedComboboxDataWrap<K, T> : ObservableCollection<ComboboxDataWrap<T>>
    {
        public K Key { get; private set; }

        public GroupedComboboxDataWrap(K key, List<ComboboxDataWrap<T>> items)
        {
            Key = key;
            foreach (var item in items)
                Items.Add(item);
        }
    }
}
