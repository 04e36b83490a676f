/*
 * Fullscreen operation-type picker that can group its options under sticky headers. The haveGroups
 * flag, fixed at construction, chooses the row layout and turns always-on dividers off when
 * grouping is on. Header keys come from each item's GroupOfOperationType, and the nested
 * HeaderViewHolder turns that group into a Russian caption. FilterItems returns the original
 * array, so typing in the search box does not narrow the list.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class MobileOperationTypeFullscreenAdapter :
        SimpleFullscreenComboboxListAdapter<MobileOperationType>, IStickyHeaderAdapter
    {
        /// <summary>
        /// Kept separately from the base class so header views can be inflated with it.
        /// </summary>
        private readonly LayoutInflater layoutInflater;
        private readonly bool haveGroups;
        
        /// <summary>
        /// Dividers are forced only for an ungrouped list.
        /// </summary>
        protected override bool ShowDividerAlways => !haveGroups;

        public MobileOperationTypeFullscreenAdapter(
            LayoutInflater layoutInflater,
            ComboboxDataWrap<MobileOperationType>[] items,
            bool haveGroups)
            : base(layoutInflater, items)
        {
            this.layoutInflater = layoutInflater;
            this.haveGroups = haveGroups;
        }

        protected override int GetItemLayoutId()
        {
            return haveGroups ?
                Resource.Layout.x_fullscreen_combobox_list_with_group_item :
                Resource.Layout.x_fullscreen_combobox_list_item;
        }

        protected override ComboboxDataWrap<MobileOperationType>[] FilterItems(string text, ComboboxDataWrap<MobileOperationType>[] originalItems)
        {
            return originalItems;
        }

        public RecyclerView.ViewHolder OnCreateHeaderViewHolder(ViewGroup parent)
        {
            return new HeaderViewHolder(layoutInflater.Inflate(Resource.Layout.x_fullscreen_combobox_list_group_caption, parent, false));
        }

        public void OnBindHeaderViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // Binds for positions at or past the end of Items are ignored.
            if (position >= Items.Length)
                return;
            ((HeaderViewHolder) viewHolder).UpdateData(Items[position]);
        }

        public string GetHeaderId(int position)
        {
            try
            {
                // Items in the same group share a key, which is the group's enum name. An empty
                // array gives "EMPTY", and an index outside the array is caught and gives an empty
                // string.
                return Items.Length == 0 ? "EMPTY" : Items[position].Data.GroupOfOperationType.ToString();
            }
            catch (IndexOutOfRangeException)
            {
                return "";
            }
        }

        public bool ItemHasHeader(int position)
        {
            // Every item sits under a header, and GetHeaderId decides which one.
            return true;
        }

        protected override string GetText(ComboboxDataWrap<MobileOperationType> data)
        {
            // Each option shows the operation type's Caption unchanged.
            return data.Data.Caption;
        }

        private class HeaderViewHolder: RecyclerView.ViewHolder
        {
            private TextView GroupOfOperationsTextView { get; }

            public HeaderViewHolder(View view) : base(view)
            {
                GroupOfOperationsTextView = view.FindViewById<TextView>(Resource.Id.group_of_operations_text);
            }

            public void UpdateData(ComboboxDataWrap<MobileOperationType> item)
            {
                // Maps each listed group to its caption. The UserDefined group gets an empty
                // caption.
                switch (item.Data.GroupOfOperationType)
                {
                    case MobileOperationsGroup.Business:
                        GroupOfOperationsTextView.Text = "Бизнес";
                        break;
                    case MobileOperationsGroup.TaxesAndFunds:
                        GroupOfOperationsTextView.Text = "Налоги и взносы";
                        break;
                    case MobileOperationsGroup.HumanResourseManagement:
                        GroupOfOperationsTextView.Text = "Сотрудники";
                        break;
                    case MobileOperationsGroup.BankOperations:
                        GroupOfOperationsTextView.Text = "Банковские операции";
                        break;
                    case MobileOperationsGroup.Other:
                        GroupOfOperationsTextView.Text = "Другие операции";
                        break;
                    case MobileOperationsGroup.UserDefined:
                        GroupOfOperationsTextView.Text = "";
                        break;
                }
            }
        }
    }
}
