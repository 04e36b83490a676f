/*
 * Shows a screen for switching a planned payment between unpaid and paid, with an optional block
 * of fields (number, date, bank account) for a Kdr line. OnActivityCreate caches the views from
 * the layout. Bind then ties their visibility, checked state and text to view-model properties and
 * routes taps to view-model methods, so OnActivityCreate must run first. The save menu item raises
 * OnSaveClick, which Bind has subscribed to Model.Save. Validation errors reach the screen through
 * the model's updateErrorList callback.
 */
using System;
using System.Linq.Expressions;
using Android.App;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class PlannedPaymentChangeStatusActivity
        : BaseElbaActivity<PlannedPaymentChangeStatusViewModel>
    {
        /// <summary>
        /// View references filled by OnActivityCreate; Bind reads every one of them, so they must
        /// be set before Bind runs.
        /// </summary>
        private View unpaidCell;
        private View paidCell;
        private SwitchCompat addKdrLineSwitch;
        private LabeledEditText numberLabeledEditText;
        private LabeledEditText dateLabeledEditText;
        private QuasiEditLabeledArrowButton bankAccountQuasiEditLabeledArrowButton;
        private View createKdrLineBlock;
        private ErrorView errorView;
        private View addKdrLineSwitchDivider;

        /// <summary>
        /// Starts with an empty handler, so raising it from the menu never hits a null delegate,
        /// even before Bind has subscribed Model.Save.
        /// </summary>
        public event Action OnSaveClick = () => { };

        protected override int GetLayoutId()
        {
            return Resource.Layout.PlannedPaymentPaymentStatusChangeLayout;
        }

        protected override void OnActivityCreate()
        {
            unpaidCell = FindViewById(Resource.Id.PlannedPaymentStatusChangeActivityUnpaidCell);
            paidCell = FindViewById(Resource.Id.PlannedPaymentStatusChangeActivityPaidCell);
            addKdrLineSwitchDivider = FindViewById(Resource.Id.PlannedPaymentsChangeStatusKdrDivider);

            addKdrLineSwitch = FindViewById<SwitchCompat>(Resource.Id.PlannedPaymentStatusChangeActivityKdrCheckbox);
            numberLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.PlannedPaymentStatusChangeActivityNumberForKdrLabeledEditText);
            dateLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.PlannedPaymentStatusChangeActivityDateForKdrLabeledEditText);
            bankAccountQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.PlannedPaymentStatusChangeActivityBankAccountForKdrQuasiEditLabeledArrowButton);
            createKdrLineBlock = FindViewById(Resource.Id.PlanneadPaymentStatusChangeActivityKdrContainer);
            errorView = FindViewById<ErrorView>(Resource.Id.PlannedPaymentStatusChangeActivityErrorView);
        }

        public override void Bind(ModelBinder binder)
        {
            // Each status cell has its own check-mark image, shown only while the model's matching
            // flag (IsUnpaid here, IsPaid below) is true, so the mark follows the model's current
            // status.
            var unpaidCellCheckboxImageView = unpaidCell.FindViewById(Resource.Id.CheckboxImageView);
            binder.Bind(() => unpaidCellCheckboxImageView.Visibility, () => Model.IsUnpaid.ToVisible());
            binder.BindAction(unpaidCell.OnClick(), () => Model.ChangeStatus(MobilePlannedPaymentStatus.Unpaid));

            // Both cells share one row layout, so the title is set once as fixed text and the
            // row's payment-date fields are hidden; none of these are bound.
            unpaidCell.FindViewById<SpecialTextView>(Resource.Id.TitleSpecialTextView).Text = "Не оплачена";
            unpaidCell.FindViewById(Resource.Id.PaymentDateTextView).Visibility = ViewStates.Gone;
            unpaidCell.FindViewById(Resource.Id.PaymentDateTitleTextView).Visibility = ViewStates.Gone;


            var paidCellCheckboxImageView = paidCell.FindViewById(Resource.Id.CheckboxImageView);
            binder.Bind(() => paidCellCheckboxImageView.Visibility, () => Model.IsPaid.ToVisible());
            binder.BindAction(paidCell.OnClick(), () => Model.ChangeStatus(MobilePlannedPaymentStatus.Paid));

            paidCell.FindViewById<SpecialTextView>(Resource.Id.TitleSpecialTextView).Text = "Оплачена";
            paidCell.FindViewById(Resource.Id.PaymentDateTextView).Visibility = ViewStates.Gone;
            paidCell.FindViewById(Resource.Id.PaymentDateTitleTextView).Visibility = ViewStates.Gone;

            // The switch and its divider use the same flag, so they appear and disappear together;
            // the field block below has a separate flag, ShowCreateKdrLineBlock.
            binder.Bind(() => addKdrLineSwitch.Visibility, () => Model.ShowCreateKdrLineCheckbox.ToVisible());
            binder.Bind(() => addKdrLineSwitchDivider.Visibility, () => Model.ShowCreateKdrLineCheckbox.ToVisible());
            binder.Bind(() => addKdrLineSwitch.Checked, () => Model.CreateKdrLineCheckboxValue);
            binder.Bind(() => createKdrLineBlock.Visibility, () => Model.ShowCreateKdrLineBlock.ToVisible());
            binder.Bind(() => numberLabeledEditText.Text, () => Model.Number);
            binder.Bind(() => dateLabeledEditText.Text, () => Model.DateText);
            binder.BindAction(dateLabeledEditText.OnClick(), Model.ChangeDate);
            binder.Bind(() => bankAccountQuasiEditLabeledArrowButton.Text, () => Model.BankAccountText);
            binder.BindAction(bankAccountQuasiEditLabeledArrowButton.OnClick(), Model.ChangeBankAccount);

            // Subscribes Model.Save to OnSaveClick, which OnOptionsItemSelected raises when the
            // save menu item is tapped.
            binder.BindAction(action => OnSaveClick += action, () => Model.Save());

            // A direct subscription, outside the binder: each list that the model's validation
            // reports replaces the errors shown in errorView.
            Model.validation.updateErrorList += list =>  errorView.Errors = list;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the save item is handled here, and returning true marks it as consumed; any
            // other item goes to the base implementation.
            if (item.ItemId == Resource.Id.PlannedPaymentStatusChangeActivityMenuItemSaveButton)
            {
                OnSaveClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Returning true lets the inflated menu, which holds the save item, be shown.
            MenuInflater.Inflate(Resource.Menu.PlannedPaymentChangeStatusMenu, menu);
            return true;
        }
    }
}
