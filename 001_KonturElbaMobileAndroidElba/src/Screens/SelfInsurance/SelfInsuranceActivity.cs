/*
 * Shows the self-insurance contributions screen. OnActivityCreate finds every view in the
 * SelfInsurance layout and stores it in a field. Bind then ties each field to a
 * SelfInsuranceViewModel property or action through the ModelBinder. Display state flows from the
 * model into texts, hints, warnings, enabled flags and visibilities, while clicks and sum edits
 * call model methods such as ChangePayments, SaveSum or Complete. Bind reads the fields directly,
 * so OnActivityCreate has to run before it. The model's ReloadView event is wired to the binder at
 * the end, so later model changes are pushed back out to the views.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using ModelBinder = Kontur.Elba.Mobile.Core.ModelBinding.Binding.ModelBinder;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
	/// <summary>
	/// Listing orientation and screen size in ConfigurationChanges makes the activity handle
	/// rotation itself instead of being recreated. AdjustPan pans the window so a focused sum field
	/// stays above the soft keyboard.
	/// </summary>
	[InnerPageStyle]
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
	public class SelfInsuranceActivity : BaseElbaActivity<SelfInsuranceViewModel>
	{
		private SpecialTextView warningTextView;
		private QuasiEditLabeledArrowButton fixedContributionsButton;
		private QuasiEditLabeledArrowButton pfrInsuranceFloatButton;
		private QuasiEditLabeledArrowButton paymentsButton;
		private QuasiEditLabeledArrowButton overpaymentsButton;
		private Button showOverpaymentsButton;
		private View overpaymentsButtonSubtitle;
		private MoneyTextView sumTextView;
		private LabeledDecimalEditText sumDecimalEditText;
		private Button completeButton;
		/// <summary>
		/// This field name, its resource ID and the two similar names below begin with a Cyrillic
		/// 'с', so typing them with a Latin c refers to a different, undeclared name.
		/// </summary>
		private Button сompleteTaskWithoutContributionsButton;
		private SpecialTextView payUntilQuarterEndMessageTextView;
		private SpecialTextView pfrInsuranceTaxDataSubtitleTextView;
		private SpecialTextView pfrInsuranceOrgClosingSubtitleTextView;
		private Button returnSumLabeledButton;
		private TextView sumTitle;
		private View warningBlock;
		private View taskCompletedBlock;
		private Button сompleteTaskWithoutContributionsInCovidButton;
		private View covidMessageBlock;
		private SpecialTextView covidMessageBlockText;

		/// <summary>
		/// Every resource ID looked up in OnActivityCreate must exist in this layout, because
		/// FindViewById returns null for a missing ID and Bind would then fail on that null field.
		/// </summary>
		protected override int GetLayoutId()
		{
			return Resource.Layout.SelfInsurance;
		}

		protected override void OnActivityCreate()
		{
			warningTextView = FindViewById<SpecialTextView>(Resource.Id.warningTextView);
			warningBlock = FindViewById(Resource.Id.warningBlock);
			taskCompletedBlock = FindViewById(Resource.Id.taskCompletedCard);

			fixedContributionsButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.fixedContributionsButton);
			pfrInsuranceFloatButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.pfrInsuranceFloatButton);
			paymentsButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.paymentsButton);
			sumTitle = FindViewById<TextView>(Resource.Id.sumTitle);
			overpaymentsButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.overpaymentsButton);
			showOverpaymentsButton = FindViewById<Button>(Resource.Id.showOverpaymentsButton);
			overpaymentsButtonSubtitle = FindViewById(Resource.Id.overpaymentsButtonSubtitle);
			sumTextView = FindViewById<MoneyTextView>(Resource.Id.sumTextView);
			sumDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.sumDecimalEditText);
			completeButton = FindViewById<Button>(Resource.Id.completeButton);
			сompleteTaskWithoutContributionsButton = FindViewById<Button>(Resource.Id.сompleteTaskWithoutContributionsButton);
			payUntilQuarterEndMessageTextView = FindViewById<SpecialTextView>(Resource.Id.payUntilQuarterEndMessageTextView);
			pfrInsuranceTaxDataSubtitleTextView = FindViewById<SpecialTextView>(Resource.Id.pfrInsuranceTaxDataSubtitleTextView);
			pfrInsuranceOrgClosingSubtitleTextView = FindViewById<SpecialTextView>(Resource.Id.pfrInsuranceOrgClosingSubtitleTextView);
			returnSumLabeledButton = FindViewById<Button>(Resource.Id.returnSumLabeledButton);
			сompleteTaskWithoutContributionsInCovidButton = FindViewById<Button>(Resource.Id.сompleteTaskWithoutContributionsInCovidButton);
			covidMessageBlock = FindViewById(Resource.Id.covidMessageBlock);
			covidMessageBlockText = FindViewById<SpecialTextView>(Resource.Id.covidMessageBlockText);
		}

		/// <summary>
		/// Each Bind pairs a view property with a model expression, and each BindAction pairs a
		/// view event with a model call. ToVisible turns the model's bool flags into the values
		/// assigned to Visibility.
		/// </summary>
		public override void Bind(ModelBinder binder)
		{
			binder.Bind(() => warningTextView.Text, () => Model.WarningTextView);
			binder.Bind(() => warningBlock.Visibility, () => Model.ShowWarningText.ToVisible());
			binder.Bind(() => taskCompletedBlock.Visibility, () => Model.ShowCompletedText.ToVisible());
			binder.Bind(() => fixedContributionsButton.Text, () => Model.FixedContributionsSumText);
			binder.BindAction(fixedContributionsButton.OnClick(), () => Model.ViewFixedContributions());

			binder.Bind(() => pfrInsuranceFloatButton.WarningText, () => Model.PfrInsuranceFloatSumWarningText);
			binder.Bind(() => pfrInsuranceFloatButton.Text, () => Model.PfrInsuranceFloatSumText);
			binder.BindAction(pfrInsuranceFloatButton.OnClick(), () => Model.ChangePfrInsurances());

			binder.Bind(() => paymentsButton.Text, () => Model.PaymentsSumText);
			binder.Bind(() => paymentsButton.Hint, () => Model.PaymentsSumHint);
			binder.Bind(() => paymentsButton.WarningText, () => Model.PaymentsWarning);
			binder.BindAction(paymentsButton.OnClick(), () => Model.ChangePayments());
			
			binder.Bind(() => overpaymentsButton.Text, () => Model.Overpayments);
			binder.Bind(() => overpaymentsButton.Visibility, () => Model.ShowOverpayments.ToVisible());
			binder.BindAction(overpaymentsButton.OnClick(), () => Model.ChangeOverpayments());
			
			// The overpayments row and the separate show button open the same ChangeOverpayments
			// action. The show button and its subtitle read one flag, so they appear and hide
			// together.
			binder.BindAction(showOverpaymentsButton.OnClick(), () => Model.ChangeOverpayments());
			binder.Bind(() => showOverpaymentsButton.Visibility, () => Model.ShowOverpaymentsShowButton.ToVisible());
			binder.Bind(() => overpaymentsButtonSubtitle.Visibility, () => Model.ShowOverpaymentsShowButton.ToVisible());

			// The sum appears in two views, a read-only MoneyTextView and an editable field, both
			// bound to Model.Sum. They take opposite visibility from ShowSumEditor, so exactly one
			// of them is visible at a time.
			binder.Bind(() => sumTextView.Sum, () => Model.Sum);
			binder.Bind(() => sumTextView.Visibility, () => (!Model.ShowSumEditor).ToVisible());

			binder.Bind(() => sumDecimalEditText.Sum, () => Model.Sum);
			binder.Bind(() => sumDecimalEditText.Visibility, () => Model.ShowSumEditor.ToVisible());
			binder.Bind(() => sumDecimalEditText.WarningText, () => Model.SumWarning);
			// Typed values reach the model only through SaveSum when the field reports a change.
			// The field's warning text comes from Model.SumWarning.
			binder.BindAction(sumDecimalEditText.OnSumChanged(), () => Model.SaveSum());
			sumDecimalEditText.DefaultValidationMode = false;

			binder.Bind(() => sumTitle.Text, () => Model.SumHint);
			// The reset button is visible only while the model's flag says the sum can be restored
			// to the calculated value. Tapping it calls ResetSumToCalculated, which then feeds
			// back into both sum views through the Sum binding.
			binder.Bind(() => returnSumLabeledButton.Visibility, () => Model.ShowButtonForResetingSumToCalculated.ToVisible());
			binder.BindAction(returnSumLabeledButton.OnClick(), () => Model.ResetSumToCalculated());

			// Enabled, visibility and title come from three separate model properties, so the
			// button can be visible yet disabled.
			binder.Bind(() => completeButton.Enabled, () => Model.PayButtonEnabled);
			binder.Bind(() => completeButton.Visibility, () => Model.ShowPayButton.ToVisible());
			binder.Bind(() => completeButton.Text, () => Model.PayButtonTitle);
			binder.BindAction(completeButton.OnClick(), () => Model.Complete());

			binder.Bind(() => сompleteTaskWithoutContributionsButton.Visibility, () => Model.ShowCompleteTaskWithoutContributionsButton.ToVisible());
			binder.BindAction(сompleteTaskWithoutContributionsButton.OnClick(), () => Model.CompleteWithoutContributions());

			// The quarter-end message and the two subtitles below each get their visibility and
			// text from separate properties, so text may be set while the view is hidden.
			binder.Bind(() => payUntilQuarterEndMessageTextView.Visibility, () => Model.ShowPayUntilQuarterEndMessage.ToVisible());

			binder.Bind(() => payUntilQuarterEndMessageTextView.Text, () => Model.PayUntilQuarterEndMessage);

			binder.Bind(() => pfrInsuranceTaxDataSubtitleTextView.Visibility, () => Model.ShowPfrInsuranceTaxDataSubtitle.ToVisible());
			binder.Bind(() => pfrInsuranceTaxDataSubtitleTextView.Text, () => Model.PfrInsuranceTaxDataSubtitle);
			binder.Bind(() => pfrInsuranceOrgClosingSubtitleTextView.Visibility, () => Model.ShowPfrInsuranceOrgClosingSubtitle.ToVisible());
			binder.Bind(() => pfrInsuranceOrgClosingSubtitleTextView.Text, () => Model.PfrInsuranceOrgClosingSubtitle);

			// The COVID-specific button calls the same CompleteWithoutContributions as the regular
			// one. Only its visibility flag and the accompanying message block differ.
			binder.Bind(() => сompleteTaskWithoutContributionsInCovidButton.Visibility, () => Model.ShowCovidNeedShowCompleteTaskWithoutContributionsButton.ToVisible());
			binder.Bind(() => covidMessageBlock.Visibility, () => Model.ShowCovidMessage.ToVisible());
			binder.Bind(() => covidMessageBlockText.Text, () => Model.CovidMessage);
			binder.BindAction(сompleteTaskWithoutContributionsInCovidButton.OnClick(), () => Model.CompleteWithoutContributions());

			// Subscribing here lets the model raise ReloadView from any thread. ScatterOnUiThread
			// then refreshes the bound views on the UI thread.
			Model.ReloadView += binder.ScatterOnUiThread;
		}
	}
}
