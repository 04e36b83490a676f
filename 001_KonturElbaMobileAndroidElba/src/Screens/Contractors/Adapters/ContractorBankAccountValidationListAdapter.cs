/*
 * Lists contractor bank accounts for validation: the adapter inflates a fixed item layout and
 * creates a view holder per item view, and each holder shows one cell's contractor name, account
 * title, payment name and closed state. Tapping the account button reports the bound cell through
 * the adapter's OnButtonClick callback. Each bound cell also receives a callback that redraws its
 * holder, so it can refresh the view after its data changes.
 */
using System;
using Android.Content;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Contractors;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public class ContractorBankAccountValidationListAdapter : SimpleBaseListAdapter<ContractorBankAccountValidationCellViewData>
    {
        public ContractorBankAccountValidationListAdapter(LayoutInflater layoutInflater, ContractorBankAccountValidationCellViewData[] listSource) :
            base(layoutInflater, listSource)
        {
        }

        /// <summary>
        /// Each holder copies this delegate when it is created, so it must be set before holders
        /// are made; a later change does not reach existing holders.
        /// </summary>
        public Action<ContractorBankAccountValidationCellViewData> OnButtonClick { get; set; }

        protected override int GetItemLayoutId()
        {
            return Resource.Layout.contractor_bank_account_validation_list_item;
        }

        protected override BaseViewHolder<ContractorBankAccountValidationCellViewData> GetViewHolder(View view)
        {
            return new ContractorBankAccountValidationListCellViewHolder(view, OnButtonClick);
        }

        private class ContractorBankAccountValidationListCellViewHolder : BaseViewHolder<ContractorBankAccountValidationCellViewData>
        {
            private readonly Context context;
            private readonly LabeledTextView contractorNameLabeledTextView;
            private readonly LabeledArrowButton bankAccountLabeledArrowButton;
            private readonly SpecialTextView descriptionTextView;
            private readonly SpecialTextView validationTextView;
            private readonly View divider;
            private ContractorBankAccountValidationCellViewData currentItem;

            public ContractorBankAccountValidationListCellViewHolder(View view, Action<ContractorBankAccountValidationCellViewData> onClick) : base(view)
            {
                OnClick = onClick;
                contractorNameLabeledTextView = view.FindViewById<LabeledTextView>(Resource.Id.contractor_name_labeled_text_view);
                bankAccountLabeledArrowButton = view.FindViewById<LabeledArrowButton>(Resource.Id.contractor_bank_account_labeled_text_view);
                bankAccountLabeledArrowButton.Click += (_, __) => OnClick?.Invoke(currentItem);
                descriptionTextView = view.FindViewById<SpecialTextView>(Resource.Id.contractor_bank_account_name_text_view_desc);
                descriptionTextView.FontBold = true;
                validationTextView = view.FindViewById<SpecialTextView>(Resource.Id.contractor_bank_account_validation_text_view);
                divider = view.FindViewById(Resource.Id.contractor_bank_account_item_divider);
                // The context is kept to resolve colors on every redraw.
                context = view.Context;
            }

            public Action<ContractorBankAccountValidationCellViewData> OnClick;

            protected override void UpdateData(ContractorBankAccountValidationCellViewData item)
            {
                // A null item leaves the views showing whatever was bound before.
                if (item == null)
                    return;
                // Lets the cell redraw this holder later by invoking OnUpdateView.
                item.OnUpdateView = () => UpdateView(item);
                UpdateView(item);

                // The click handler is attached once per holder and reports the item bound last.
                currentItem = item;
            }

            private void UpdateView(ContractorBankAccountValidationCellViewData item)
            {
                // The planned payment name and contractor name are shown only when additional
                // planned payment info is requested.
                descriptionTextView.Text = item.PlanedPaymentName;
                descriptionTextView.IsVisible = item.ShowAdditionalPlannedPaymentInfo;
                contractorNameLabeledTextView.Text = item.ContractorName;
                contractorNameLabeledTextView.Visibility = item.ShowAdditionalPlannedPaymentInfo.ToVisible();
                bankAccountLabeledArrowButton.Text = item.BankAccountTitle;
                // Closed items use greyEEField for both the divider and the hint; open items use
                // greyDA for the divider and grey87Title for the hint.
                divider.SetBackgroundColor(item.IsClosed
                    ? context.GetColorObjectCrossplatform(Resource.Color.greyEEField)
                    : context.GetColorObjectCrossplatform(Resource.Color.greyDA));
                bankAccountLabeledArrowButton.HintColor = item.IsClosed
                    ? context.GetColorObjectCrossplatform(Resource.Color.greyEEField)
                    : context.GetColorObjectCrossplatform(Resource.Color.grey87Title);
                // The validation text appears only for closed items without additional info:
                // closed with info hides it, and open items always hide it.
                validationTextView.Visibility = (item.IsClosed && !item.ShowAdditionalPlannedPaymentInfo).ToVisible();
            }
        }
    }
}
