/*
 * Backs the contractor list with a ListSource of ContractorViewData. The base class receives the
 * source, context and log and drives the list. This subclass supplies only one row layout and a
 * holder that shows the contractor name, optionally with highlighted fragments.
 */
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public class ContractorListAdapter : ListSourceBaseListAdapter<ContractorViewData>
    {
        public ContractorListAdapter(Activity context, ListSource<ContractorViewData> listSource, ILog log)
            : base(context, listSource, log)
        {
        }

        /// <summary>
        /// viewType is ignored, so every row gets a ContractorViewHolder regardless of type.
        /// </summary>
        protected override BaseViewHolder<ContractorViewData> GetViewHolder(View view, int viewType)
        {
            return new ContractorViewHolder(view);
        }

        protected override int GetItemLayoutId(int viewType)
        {
            return Resource.Layout.list_item_contractor;
        }

        private class ContractorViewHolder : BaseViewHolder<ContractorViewData>
        {
            private readonly TextView nameTextView;

            public ContractorViewHolder(View view) : base(view)
            {
                nameTextView = view.FindViewById<TextView>(Resource.Id.contractorName);
            }

            /// <summary>
            /// The name text is reset on every bind. Highlighting is applied only when
            /// HighlightedText has at least one entry, so a plain name is shown otherwise.
            /// </summary>
            public override void UpdateData(ContractorViewData data)
            {
                nameTextView.Text = data.ContractorName;
                if (data.HighlightedText.Any())
                {
                    nameTextView.SetHighlighedText(data.HighlightedText);
                }
            }
        }
    }
}
