/*
 * Shows the form for creating a reconciliation act with a contractor: a date field, the starting
 * balance, income and outcome totals, the final sum and a complete button. OnActivityCreate finds
 * the views and sets fixed notice texts. Bind then ties the views to the view model and points the
 * model's ReloadView at the binder, so the model can refresh every bound view. While the model
 * loads, the progress bar shows and the date field is locked. The sum block and complete button
 * follow ShowSumBlock, and the no-items view follows ShowNoItemsView.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [Kontur.Elba.Mobile.AndroidElba.UI.Styles.InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class CreateReconciliationActivity : BaseElbaActivity<CreateReconciliationViewModel>
    {
        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_create_reconciliation;
        }

        protected override void OnActivityCreate()
        {
            dateLabeledEditText = FindViewById<LabeledEditText>(Resource.Id.dateLabeledEditText);
            progressBar = FindViewById(Resource.Id.progressBar);
            initialSumTextButtonWithSumAndArrow =
                FindViewById<TextButtonWithSumAndArrow>(Resource.Id.initialSumTextButtonWithSumAndArrow);
            totalIncomeTextButtonWithSumAndArrow =
                FindViewById<TextButtonWithSumAndArrow>(Resource.Id.totalIncomeTextButtonWithSumAndArrow);
            totalOutcomeTextButtonWithSumAndArrow =
                FindViewById<TextButtonWithSumAndArrow>(Resource.Id.totalOutcomeTextButtonWithSumAndArrow);
            totalSumTitleTextView = FindViewById<TextView>(Resource.Id.totalSumTitleTextView);
            totalSumTextButtonWithSumAndArrow =
                FindViewById<TextButtonWithSumAndArrow>(Resource.Id.totalSumTextButtonWithSumAndArrow);

            // The same fixed notice is set on both total buttons once here. Bind only toggles
            // whether it shows, through HaveNotIncludedDocsIncome and HaveNotIncludedDocsOutcome.
            totalIncomeTextButtonWithSumAndArrow.BottomText = "Есть документы, которые не учитываются в акте сверки";
            totalOutcomeTextButtonWithSumAndArrow.BottomText = "Есть документы, которые не учитываются в акте сверки";

            completeButton = FindViewById<Button>(Resource.Id.completeButton);
            sumBlockLinearLayout = FindViewById(Resource.Id.sumBlockLinearLayout);
            noItemsTextView = FindViewById(Resource.Id.noItemsTextView);
        }

        public override void Bind(ModelBinder binder)
        {
            // Gives the model a callback that copies its current state into all bound views on the
            // UI thread. This lets changes the model makes outside a bound action still reach the
            // screen.
            Model.ReloadView = binder.ScatterOnUiThread;
            binder.Bind(() => progressBar.Visibility, () => Model.LoadingInProgress.ToVisible());
            binder.Bind(() => sumBlockLinearLayout.Visibility, () => Model.ShowSumBlock.ToVisible());
            // The complete button is enabled by the same flag that shows the sum block, so Save
            // can only be pressed while the sums are on screen.
            binder.Bind(() => completeButton.Enabled, () => Model.ShowSumBlock);
            binder.Bind(() => noItemsTextView.Visibility, () => Model.ShowNoItemsView.ToVisible());

            binder.Bind(() => totalSumTitleTextView.Text, () => Model.TotalSumTitle);
            binder.Bind(() => dateLabeledEditText.Text, () => Model.DateText);
            // Disabling the date field while loading keeps its click from starting ChangeDate
            // during a load.
            binder.Bind(() => dateLabeledEditText.Enabled, () => !Model.LoadingInProgress);
            binder.BindAction(dateLabeledEditText.OnClick(), Model.ChangeDate);
            binder.BindAction(completeButton.OnClick(), () => Model.Save());

            // Each sum button gets a value and a separate SumMode. For the starting balance and
            // the final sum, the model supplies absolute values, so only the mode tells the two
            // directions apart.
            binder.Bind(() => initialSumTextButtonWithSumAndArrow.Sum, () => Model.InitialSumAbsValue);
            binder.Bind(() => initialSumTextButtonWithSumAndArrow.SumMode, () => Model.InitialSumMode);
            binder.BindAction(initialSumTextButtonWithSumAndArrow.OnClick(), () => Model.ChangeInitialSum());

            binder.Bind(() => totalIncomeTextButtonWithSumAndArrow.Sum, () => Model.TotalIncome);
            binder.Bind(() => totalIncomeTextButtonWithSumAndArrow.ShowBottomText,
                () => Model.HaveNotIncludedDocsIncome);
            binder.Bind(() => totalIncomeTextButtonWithSumAndArrow.SumMode, () => Model.IncomeSumMode);

            binder.Bind(() => totalOutcomeTextButtonWithSumAndArrow.Sum, () => Model.TotalOutcome);
            binder.Bind(() => totalOutcomeTextButtonWithSumAndArrow.ShowBottomText,
                () => Model.HaveNotIncludedDocsOutcome);
            binder.Bind(() => totalOutcomeTextButtonWithSumAndArrow.SumMode, () => Model.OutcomeSumMode);

            binder.Bind(() => totalSumTextButtonWithSumAndArrow.Sum, () => Model.TotalSumAbsValue);
            binder.Bind(() => totalSumTextButtonWithSumAndArrow.Text, () => Model.SumCompleteText);
            binder.Bind(() => totalSumTextButtonWithSumAndArrow.SumMode, () => Model.SumCompleteSumMode);
        }

        /// <summary>
        /// These fields are assigned in OnActivityCreate. Bind calls methods such as OnClick() on
        /// them at once, so OnActivityCreate must run before Bind.
        /// </summary>
        private LabeledEditText dateLabeledEditText;
        private View progressBar;

        private TextButtonWithSumAndArrow initialSumTextButtonWithSumAndArrow;
        private TextButtonWithSumAndArrow totalOutcomeTextButtonWithSumAndArrow;
        private TextButtonWithSumAndArrow totalIncomeTextButtonWithSumAndArrow;
        private TextView totalSumTitleTextView;
        private TextButtonWithSumAndArrow totalSumTextButtonWithSumAndArrow;
        private View sumBlockLinearLayout;
        private Button completeButton;
        private View noItemsTextView;
    }
}
