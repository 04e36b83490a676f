/*
 * Autocomplete list for facture item names that adds a stock line to each row. It swaps in its own
 * holder, which fills the stock text and shows it only when the item asks for it.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public class NameAutocompleteListAdapter : FactureAutocompleteListAdapter<FactureNameAutocompleteItem>
    {
        public NameAutocompleteListAdapter(LayoutInflater layoutInflater)
            : base(layoutInflater)
        {
        }

        /// <summary>
        /// This override replaces the base factory completely, so the hide-button wiring is
        /// repeated here. Without this line the button would not call HideName.
        /// </summary>
        protected override FactureViewHolder GetFactureViewHolder(View view)
        {
            var viewHolder = new ViewHolder(view);
            viewHolder.HideButton.SetOnClickListener(new OnClickListener(_ => HideName?.Invoke(viewHolder.AdapterPosition)));
            return viewHolder;
        }

        private class ViewHolder : FactureViewHolder
        {
            public override void UpdateData(FactureNameAutocompleteItem item, int position)
            {
                base.UpdateData(item, position);

                // The text is set even when the line is hidden; visibility comes from
                // ShowStockText, not from whether the text is empty.
                StockTextView.Text = item.GetStockText();
                StockTextView.Visibility = item.ShowStockText().ToVisible();
            }

            public ViewHolder(View itemView)
                : base(itemView)
            {
            }
        }
    }
}
