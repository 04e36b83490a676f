/*
 * Base for autocomplete lists in facture forms, where each row shows an item's text and a hide
 * button. GetViewHolder routes through the virtual GetFactureViewHolder, which builds the holder
 * and wires its hide button to the HideName callback with the row position. A subclass that
 * overrides GetFactureViewHolder replaces this wiring and must repeat it.
 */
using System;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Widget = Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public abstract class FactureAutocompleteListAdapter<TItem> : BaseAutocompleteListAdapter<TItem> where TItem : IAutocompleteSourceItem<TItem>
    {
        /// <summary>
        /// The owner sets this callback to learn which position's hide button was tapped; if it is
        /// left null, taps are ignored.
        /// </summary>
        public Action<int> HideName;

        public FactureAutocompleteListAdapter(LayoutInflater layoutInflater)
            : base(layoutInflater)
        {
        }

        protected override BaseViewHolder<TItem> GetViewHolder(View view)
        {
            return GetFactureViewHolder(view);
        }

        protected virtual FactureViewHolder GetFactureViewHolder(View view)
        {
            var viewHolder = new FactureViewHolder(view);

            // AdapterPosition is read inside the lambda at tap time, not when the holder is built,
            // so a holder reused for another row reports the position it has at that moment.
            viewHolder.HideButton.SetOnClickListener(new OnClickListener(_ => HideName?.Invoke(viewHolder.AdapterPosition)));
            return viewHolder;
        }

        protected override int GetItemLayoutId()
        {
            return Resource.Layout.item_facture_autocomplete_list;
        }

        protected class FactureViewHolder : BaseViewHolder<TItem>
        {
            private readonly Widget.TextView titleTextView;
            /// <summary>
            /// Protected so that subclasses can fill the stock line; this class only finds the view
            /// and never sets it.
            /// </summary>
            protected readonly Widget.TextView StockTextView;
            public readonly Widget.ImageButton HideButton;

            public FactureViewHolder(View itemView) : base(itemView)
            {
                titleTextView = itemView.FindViewById<Widget.TextView>(Resource.Id.FactureAutocompleteListItemTitle);
                StockTextView = itemView.FindViewById<Widget.TextView>(Resource.Id.FactureAutocompleteListItemStock);
                HideButton = itemView.FindViewById<Widget.ImageButton>(Resource.Id.FactureAutocompleteListItemHide);
            }

            public override void UpdateData(TItem item, int position)
            {
                base.UpdateData(item, position);

                // Only the title is written here; the stock view keeps whatever the layout or a
                // subclass puts into it.
                titleTextView.Text = item.GetTextValue();
            }
        }
    }
}
