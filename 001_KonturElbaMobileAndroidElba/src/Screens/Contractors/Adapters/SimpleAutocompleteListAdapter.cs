/*
 * Minimal autocomplete list in which each row is a single TextView showing the item's
 * GetTextValue. It plugs a fixed layout and a one-field holder into BaseAutocompleteListAdapter.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;


namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public class SimpleAutocompleteListAdapter<TItem> : BaseAutocompleteListAdapter<TItem>
        where TItem : IAutocompleteSourceItem<TItem>
    {
        public SimpleAutocompleteListAdapter(LayoutInflater layoutInflater)
            : base(layoutInflater)
        {
        }

        protected override BaseViewHolder<TItem> GetViewHolder(View view)
        {
            return new ViewHolder(view);
        }

        protected override int GetItemLayoutId()
        {
            return Resource.Layout.item_simple_autocomplete_list;
        }

        private class ViewHolder : BaseViewHolder<TItem>
        {
            private readonly TextView textView;

            /// <summary>
            /// Calls the base first, then overwrites the text on every bind, so a reused row never
            /// keeps a previous item's value.
            /// </summary>
            public override void UpdateData(TItem item, int position)
            {
                base.UpdateData(item, position);

                textView.Text = item.GetTextValue();
            }

            public ViewHolder(View itemView)
                : base(itemView)
            {
                // The TextView is looked up once per holder and reused on every bind.
                textView = itemView.FindViewById<TextView>(Resource.Id.SimpleAutocompleteListItemTextView);
            }
        }
    }
}
