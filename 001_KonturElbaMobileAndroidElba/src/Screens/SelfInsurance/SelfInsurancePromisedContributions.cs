/*
 * Fills a payments screen with two blocks of the same fields, each wrapped by
 * SelfInsurancePromisedContributionsItem, plus a total and a complete button, all driven by
 * SelfInsurancePromisedContributionsViewModel. OnActivityCreate wraps the two block roots and
 * finds the shared views. Bind then wires each block to its own model section, SelfFfoms or
 * PfrInsuranceFixed, through two mirror-image helpers. A handler on the model's validation
 * updateErrorList event shows the errors, scrolls to the top when there are any, and re-runs
 * binder validation when the count falls.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance {
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class SelfInsurancePromisedContributionsActivity : BaseElbaActivity<SelfInsurancePromisedContributionsViewModel> {
        private SelfInsurancePromisedContributionsItem selfFfomsBlockComponent;
        private SelfInsurancePromisedContributionsItem pfrInsuranceFixedBlockComponent;
        private MoneyTextView sumTextView;

        private Button completeButton;

        private ErrorView errorView;

        private NestedScrollView mainScrollView;

        protected override int GetLayoutId() {
            return Resource.Layout.SelfInsurancePromisedContributions;
        }

        protected override void OnActivityCreate() {
            // The item constructor searches inside the root it is given, so the identical child
            // ids in the two blocks each resolve to their own controls.
            selfFfomsBlockComponent = new SelfInsurancePromisedContributionsItem(FindViewById(Resource.Id.insuranceWithServiceBlock));
            pfrInsuranceFixedBlockComponent = new SelfInsurancePromisedContributionsItem(FindViewById(Resource.Id.evenForNotHavingIpBlock));
            sumTextView = FindViewById<MoneyTextView>(Resource.Id.TotalMoneyTextView);

            completeButton = FindViewById<Button>(Resource.Id.CompleteButton);
            errorView = FindViewById<ErrorView>(Resource.Id.errorView);

            mainScrollView = FindViewById<NestedScrollView>(Resource.Id.mainScrollView);
        }

        public override void Bind(ModelBinder binder) {
            BindSelfFfomsBlock(binder);
            BindPfrInsuranceFixedBlock(binder);

            // The total comes straight from Model.Sum; this screen does not add up the two blocks
            // itself.
            binder.Bind(() => sumTextView.Sum, () => Model.Sum);

            binder.BindAction(completeButton.OnClick(), () => Model.Complete());

            // Runs each time the model's validation raises updateErrorList, independently of the
            // bindings above.
            Model.validation.updateErrorList += (list => {
                // This is computed before Errors is overwritten, so it compares the old list with
                // the new one. It is true only when the count drops: 3 shown and then 1 reported
                // gives true and runs ValidateAll, while 1 then 3 gives false. EmptyIfNull counts
                // a null old list as 0, so the first report never triggers ValidateAll.
                bool isErrorCountChanged = errorView.Errors.EmptyIfNull().Count() > list.Count;
                errorView.Errors = list;
                // Any non-empty list scrolls the form to offset (0, 0), even when it matches the
                // previous list.
                if (list.Any()) {
                    mainScrollView.ScrollTo(0, 0);
                }
                if (isErrorCountChanged) {
                    binder.ValidateAll();
                }
            });
        }

        /// <summary>
        /// This method and BindPfrInsuranceFixedBlock are line-for-line mirrors. They differ only
        /// in the component, the model section, and the view-model methods for payment method and
        /// date.
        /// </summary>
        private void BindSelfFfomsBlock(ModelBinder binder) {
            binder.Bind(() => selfFfomsBlockComponent.Title, () => Model.SelfFfoms.Title);
            binder.Bind(() => selfFfomsBlockComponent.RemoveButtonTitle, () => Model.SelfFfoms.RemoveButtonTitle);
            binder.Bind(() => selfFfomsBlockComponent.bankAccountQuasiEditLabeledArrowButton.Text, () => Model.SelfFfomsBankAccountTitle);
            binder.BindAction(selfFfomsBlockComponent.bankAccountQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangeSelfFfomsPaymentMethod());
            // The bank account row's visibility follows the screen-wide ShowBankAccountsSelector,
            // which is shared with the other block, while its text and tap action are per block.
            binder.Bind(() => selfFfomsBlockComponent.ShowBankAccount, () => Model.ShowBankAccountsSelector);

            binder.Bind(() => selfFfomsBlockComponent.documentNumberLabeledEditText.Text, () => Model.SelfFfoms.DocumentNumber);
            binder.Bind(() => selfFfomsBlockComponent.dateLabeledEditText.Text, () => Model.SelfFfoms.DateTitle);
            binder.BindAction(selfFfomsBlockComponent.dateLabeledEditText.OnClick(), () => Model.ChangeSelfFfomsDate());

            binder.Bind(() => selfFfomsBlockComponent.sumDecimalEditText.Sum, () => Model.SelfFfoms.SelectedSum);
            // Remove and reset are methods on the section object itself, whereas payment method
            // and date changes go through the view model.
            binder.BindAction(selfFfomsBlockComponent.removeButton.OnClick( ), () => Model.SelfFfoms.Cancel());
            binder.BindAction(selfFfomsBlockComponent.returnElbaSumButton.OnClick(), () => Model.SelfFfoms.ResetSum());
            binder.Bind(() => selfFfomsBlockComponent.returnElbaSumButton.Visibility, () => Model.SelfFfoms.ShowResetSumButton.ToVisible());
            // The whole block is shown or hidden from the section's Show flag through the item's
            // Visibility wrapper on its root view.
            binder.Bind(() => selfFfomsBlockComponent.Visibility, () => Model.SelfFfoms.Show.ToVisible());
        }

        private void BindPfrInsuranceFixedBlock(ModelBinder binder) {
            binder.Bind(() => pfrInsuranceFixedBlockComponent.Title, () => Model.PfrInsuranceFixed.Title);
            binder.Bind(() => pfrInsuranceFixedBlockComponent.RemoveButtonTitle, () => Model.PfrInsuranceFixed.RemoveButtonTitle);
            binder.Bind(() => pfrInsuranceFixedBlockComponent.bankAccountQuasiEditLabeledArrowButton.Text, () => Model.PfrInsuranceFixedBankAccountTitle);
            binder.BindAction(pfrInsuranceFixedBlockComponent.bankAccountQuasiEditLabeledArrowButton.OnClick(), () => Model.ChangePfrInsuranceFixedPaymentMethod());
            binder.Bind(() => pfrInsuranceFixedBlockComponent.ShowBankAccount, () => Model.ShowBankAccountsSelector);

            binder.Bind(() => pfrInsuranceFixedBlockComponent.documentNumberLabeledEditText.Text, () => Model.PfrInsuranceFixed.DocumentNumber);
            binder.Bind(() => pfrInsuranceFixedBlockComponent.dateLabeledEditText.Text, () => Model.PfrInsuranceFixed.DateTitle);
            binder.BindAction(pfrInsuranceFixedBlockComponent.dateLabeledEditText.OnClick(), () => Model.ChangePfrInsuranceFixedDate());

            binder.Bind(() => pfrInsuranceFixedBlockComponent.sumDecimalEditText.Sum, () => Model.PfrInsuranceFixed.SelectedSum);
            binder.BindAction(pfrInsuranceFixedBlockComponent.removeButton.OnClick(), () => Model.PfrInsuranceFixed.Cancel());
            binder.BindAction(pfrInsuranceFixedBlockComponent.returnElbaSumButton.OnClick(), () => Model.PfrInsuranceFixed.ResetSum());
            binder.Bind(() => pfrInsuranceFixedBlockComponent.returnElbaSumButton.Visibility, () => Model.PfrInsuranceFixed.ShowResetSumButton.ToVisible());
            binder.Bind(() => pfrInsuranceFixedBlockComponent.Visibility, () => Model.PfrInsuranceFixed.Show.ToVisible());
        }
    }

    /// <summary>
    /// Thin wrapper over one block view. It finds the child controls inside that root and exposes
    /// them, along with properties mapped to the root's visibility, the bank account row's
    /// visibility, and the title and remove-button texts, so the binder can target them as plain
    /// properties.
    /// </summary>
    public class SelfInsurancePromisedContributionsItem {
        private readonly View View;
        public LabeledDecimalEditText sumDecimalEditText { get; }
        public QuasiEditLabeledArrowButton bankAccountQuasiEditLabeledArrowButton { get; }
        public LabeledEditText documentNumberLabeledEditText { get; }
        public LabeledEditText dateLabeledEditText { get; }
        private readonly SpecialTextView titleTextView;
        public Button removeButton { get; }
        public Button returnElbaSumButton { get; }

        public ViewStates Visibility {
            get => View.Visibility;
            set => View.Visibility = value;
        }

        public bool ShowBankAccount {
            // The getter reports true only for Visible, so Invisible and Gone both read as false;
            // the setter maps the bool through ToVisible.
            get =>  bankAccountQuasiEditLabeledArrowButton.Visibility == ViewStates.Visible;
            set => bankAccountQuasiEditLabeledArrowButton.Visibility = value.ToVisible();
        }

        public string Title {
            get => titleTextView.Text;
            set => titleTextView.Text = value;
        }

        public string RemoveButtonTitle {
            get => removeButton.Text;
            set => removeButton.Text = value;
        }

        public SelfInsurancePromisedContributionsItem(View view) {
            View = view;
            titleTextView = view.FindViewById<SpecialTextView>(Resource.Id.TitleTextView);
            bankAccountQuasiEditLabeledArrowButton = view.FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.bankAccountQuasiEditLabeledArrowButton);
            documentNumberLabeledEditText = view.FindViewById<LabeledEditText>(Resource.Id.documentLabeledEditText);
            dateLabeledEditText = view.FindViewById<LabeledEditText>(Resource.Id.dateLabeledEditText);
            sumDecimalEditText = view.FindViewById<LabeledDecimalEditText>(Resource.Id.SumDecimalEditText);
            removeButton = view.FindViewById<Button>(Resource.Id.removeButton);
            returnElbaSumButton = view.FindViewById<Button>(Resource.Id.returnElbaSumButton);
        }
    }
}
