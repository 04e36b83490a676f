/*
 * Displays organizations as rows for the selection screen. SimpleBaseListAdapter does the list
 * plumbing from the item layout id and a holder factory, while the nested ViewHolder fills one
 * row: a formatted name, plus Inn and Kpp lines shown only when filled, inside a block hidden when
 * both are empty.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Dashboard
{
    public class OrganizationsListAdapter : SimpleBaseListAdapter<ComboboxDataWrap<OrganizationMini>>
    {
        public OrganizationsListAdapter(LayoutInflater layoutInflater, ComboboxDataWrap<OrganizationMini>[] listSource) :
            base(layoutInflater, listSource) { }

        protected override BaseViewHolder<ComboboxDataWrap<OrganizationMini>> GetViewHolder(View view) => new ViewHolder(view);
        protected override int GetItemLayoutId() => Resource.Layout.OrganizationItem;

        private class ViewHolder : BaseViewHolder<ComboboxDataWrap<OrganizationMini>>
        {
            private readonly TextView captionTextView;
            private TextView innTextView;
            private TextView kppTextView;
            private readonly View innKppViewBlock;

            public ViewHolder(View itemView) : base(itemView)
            {
                captionTextView = itemView.FindViewById<TextView>(Resource.Id.CaptionTextView);
                innTextView = itemView.FindViewById<TextView>(Resource.Id.InnTextView);
                kppTextView = itemView.FindViewById<TextView>(Resource.Id.KppTextView);
                innKppViewBlock = itemView.FindViewById(Resource.Id.InnKppViewBlock);
            }

            /// <summary>
            /// Example: with Inn filled and Kpp null, the block and the Inn line are visible and
            /// the Kpp line is hidden, its text set to just the label.
            /// </summary>
            protected override void UpdateData(ComboboxDataWrap<OrganizationMini> item)
            {
                captionTextView.Text = OrganizationHelpers.FormatName(item.Data);

                innKppViewBlock.Visibility = (item.Data.Inn.IsFilled() || item.Data.Kpp.IsFilled()).ToVisible();

                innTextView.Visibility = item.Data.Inn.IsFilled().ToVisible();
                // Text is written even when the line is hidden, so a reused holder never keeps a
                // previous row's number.
                innTextView.Text = "ИНН " + item.Data.Inn.EmptyIfNull();

                kppTextView.Visibility = item.Data.Kpp.IsFilled().ToVisible();
                kppTextView.Text = "КПП " + item.Data.Kpp.EmptyIfNull();
            }
        }
    }
}
