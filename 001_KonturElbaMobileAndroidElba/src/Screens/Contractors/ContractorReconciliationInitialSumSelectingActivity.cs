/*
 * Lets the user edit the starting balance of a contractor reconciliation through a mode button, a
 * decimal sum editor, a zero-state layout and a button that restores the defaults.
 * OnActivityCreate finds the views and Bind then ties each one to the view model, so the views
 * must be found before binding starts. Saving starts from the toolbar menu: its save item raises
 * OnSaveClick, which Bind has wired to Model.Save.
 */
using System;
using System.Linq.Expressions;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [Kontur.Elba.Mobile.AndroidElba.UI.Styles.InnerPageStyle]
    [Android.App.Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ContractorReconciliationInitialSumSelectingActivity : BaseElbaActivity<ContractorReconciliationInitialSumSelectingViewModel>
    {
        private QuasiEditLabeledArrowButton modeQuasiEditLabeledArrowButton;
        private LabeledDecimalEditText sumDecimalEditText;
        private Button returnLabeledButton;
        private View zeroLinearLayout;

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_contractor_reconciliation_initial_sum_selecting;
        }

        protected override void OnActivityCreate()
        {
            modeQuasiEditLabeledArrowButton = FindViewById<QuasiEditLabeledArrowButton>(Resource.Id.modeQuasiEditLabeledArrowButton);
            sumDecimalEditText = FindViewById<LabeledDecimalEditText>(Resource.Id.sumDecimalEditText);
            returnLabeledButton = FindViewById<Button>(Resource.Id.returnLabeledButton);
            zeroLinearLayout = FindViewById(Resource.Id.zeroLinearLayout);
        }

        /// <summary>
        /// Starts as Equals until the first scatter copies the model's type in through the
        /// property below.
        /// </summary>
        private ContractorReconciliationInitialSumType initialSumType = ContractorReconciliationInitialSumType.Equals;

        /// <summary>
        /// Writing through this property rather than the field recolors the sum text each time the
        /// type changes, using UIHelpersAndroid.GetReconciliationSumColor with the editor's own
        /// context. The setter touches sumDecimalEditText, so it only works after OnActivityCreate
        /// has run.
        /// </summary>
        ContractorReconciliationInitialSumType InitialSumType
        {
            get => initialSumType;
            set
            {
                initialSumType = value;
                sumDecimalEditText.InputTextColor = UIHelpersAndroid.GetReconciliationSumColor(initialSumType, sumDecimalEditText.Context);
            }
        }

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check, even before Bind
        /// adds Model.Save.
        /// </summary>
        public event Action OnSaveClick = () => { };

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.save)
            {
                OnSaveClick();
                return true;
            }
            // Items other than save are left to the base implementation.
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.common, menu);
            // Returning true makes Android show the inflated menu.
            return true;
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => modeQuasiEditLabeledArrowButton.Text, () => Model.ModeName);
            binder.BindAction(modeQuasiEditLabeledArrowButton.OnClick(), Model.ChangeType);
            binder.Bind(() => modeQuasiEditLabeledArrowButton.Hint, () => Model.ModeNameTitle);
            binder.Bind(() => sumDecimalEditText.Sum, () => Model.InitialSum);
            binder.Bind(() => InitialSumType, () => Model.InitialSumType);
            // The sum editor and zeroLinearLayout are bound to opposite values of ShowZero, so
            // they swap whenever ShowZero changes.
            binder.Bind(() => sumDecimalEditText.Visibility, () => (!Model.ShowZero).ToVisible());
            binder.Bind(() => returnLabeledButton.Visibility, () => Model.ShowReturnDefaultButton.ToVisible());
            binder.BindAction(returnLabeledButton.OnClick(), Model.Reset);
            binder.Bind(() => zeroLinearLayout.Visibility, () => Model.ShowZero.ToVisible());
            // The toolbar save item has no view event to bind, so the subscribe callback adds the
            // binder's handler to OnSaveClick directly.
            binder.BindAction(action => { OnSaveClick += action; }, Model.Save);
        }
    }
}
