/*
 * Base for fullscreen combobox lists whose rows hold one line of text, a check mark and dividers.
 * Subclasses supply the text through GetText and may override ShowDividerAlways, and the adapter
 * passes both to each SimpleViewHolder when creating it. On every bind the holder shows the check
 * mark for selected items and picks between the normal divider and a last-item divider.
 */
using System;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public abstract class SimpleFullscreenComboboxListAdapter<TItem> : BaseFullscreenComboboxListAdapter<TItem>
    {
        protected SimpleFullscreenComboboxListAdapter(LayoutInflater layoutInflater, ComboboxDataWrap<TItem>[] items) 
            : base(layoutInflater, items)
        {
        }

        protected override int GetItemLayoutId()
        {
            return Resource.Layout.item_simple_fullscreen_combobox;
        }

        protected override BaseViewHolder<ComboboxDataWrap<TItem>> GetViewHolder(View view)
        {
            // GetText is passed as a delegate bound to this instance, so the subclass override is
            // the one that runs. ShowDividerAlways is read once here and stays fixed for the life
            // of the holder.
            return new SimpleViewHolder(view, GetText, ShowDividerAlways);
        }

        protected abstract string GetText(ComboboxDataWrap<TItem> data);

        /// <summary>
        /// Defaults to false, which gives the last row its own divider; override it to give every
        /// row the regular divider.
        /// </summary>
        protected virtual bool ShowDividerAlways => false;

        protected class SimpleViewHolder : BaseViewHolder<ComboboxDataWrap<TItem>>
        {
            private readonly Func<ComboboxDataWrap<TItem>, string> onTextChanged;
            private readonly bool showDividerAlways;
            private readonly TextView textView;
            private readonly View divider;
            private readonly View lastDivider;
            private readonly View checkImage;

            public SimpleViewHolder(View itemView, Func<ComboboxDataWrap<TItem>, string> onTextChanged, bool showDividerAlways)
                : base(itemView)
            {
                this.onTextChanged = onTextChanged;
                this.showDividerAlways = showDividerAlways;
                textView = itemView.FindViewById<TextView>(Resource.Id.SimpleFullscreenComboboxText);
                divider = itemView.FindViewById(Resource.Id.SimpleFullscreenComboboxDivider);
                lastDivider = itemView.FindViewById(Resource.Id.SimpleFullscreenComboboxLastDivider);
                checkImage = itemView.FindViewById(Resource.Id.SimpleFullscreenComboboxCheck);
            }

            public override void UpdateData(ComboboxDataWrap<TItem> item, int position)
            {
                base.UpdateData(item, position);

                // Selected drives the check mark only on bind, so a change in selection appears
                // after the row is rebound.
                checkImage.Visibility = item.Selected.ToVisible();

                // When showDividerAlways is set, every row shows the normal divider and never the
                // last-item one.
                if (showDividerAlways)
                {
                    lastDivider.Visibility = ViewStates.Gone;
                    divider.Visibility = ViewStates.Visible;
                }
                else
                {
                    // For example, in a three-item list only the third item has LastItem set, so
                    // rows one and two show the normal divider and row three shows only the last
                    // divider.
                    lastDivider.Visibility = item.LastItem.ToVisible();
                    divider.Visibility = (!item.LastItem).ToVisible();
                }
                
                // The text comes from the subclass's GetText through the stored delegate.
                textView.Text = onTextChanged(item);
            }
        }
    }
}
