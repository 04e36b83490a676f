/*
 * Screen where the user works through a contractor's bank accounts and selects one before going on
 * to payment. OnActivityCreate finds the error view, hint and RecyclerView and gives the list a
 * layout manager. Bind relies on those fields to connect them to the view model. A cell button tap
 * selects an account in the model, and the Save menu item raises OnSaveClick, which is bound to
 * Model.GoToPayAsync.
 */
using System;
using Android;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Android.Support.V7.Widget;
using SimpleContainer.Infection;

using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Helpers = Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ContractorBankAccountValidationActivity : BaseElbaActivity<ContractorBankAccountValidationViewModel>
    {
        [Inject]
        private readonly ILog log;

        private ErrorView errorView;
        private SpecialTextView hintTextView;
        private RecyclerView recyclerView;
        /// <summary>
        /// Starts with an empty delegate, so OnSaveClick() can be called safely before any handler
        /// is added.
        /// </summary>
        public event Action OnSaveClick = delegate { };
        private IMenuItem saveMenu;
        private bool saveButtonEnabled;

        /// <summary>
        /// The menu is created separately from binding, so saveMenu may still be null. Until then
        /// the last value that is set is kept and applied when the menu is created.
        /// </summary>
        private bool SaveButtonIsEnabled
        {
            get { return saveMenu?.IsEnabled ?? saveButtonEnabled; }
            set
            {
                saveButtonEnabled = value;
                saveMenu?.SetEnabled(value);
            }
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => errorView.SingleError, () => Model.Error);
            binder.Bind(() => hintTextView.Visibility, () => Model.ShowHints.ToVisible());

            // The adapter starts with the current Items, and the Items binding below keeps it in
            // step as the model changes.
            var adapter = new ContractorBankAccountValidationListAdapter(LayoutInflater, Model.Items);
            recyclerView.SetAdapter(adapter);

            // Whatever the adapter passes to OnButtonClick is forwarded to
            // Model.SelectBankAccount.
            binder.BindAction<ContractorBankAccountValidationCellViewData>(
                action => adapter.OnButtonClick = action,
                data => Model.SelectBankAccount(data));

            binder.Bind(() => adapter.Items, () => Model.Items);

            // Tapping Save raises OnSaveClick, and the handler added here starts
            // Model.GoToPayAsync.
            binder.BindAction(action => OnSaveClick += action, () => Model.GoToPayAsync());
            binder.Bind(() => SaveButtonIsEnabled, () => Model.SaveButtonEnabled);
        }

        public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.contractor_edit, menu);
            saveMenu = menu.FindItem(Resource.Id.save);
            // The save item takes the last value from the SaveButtonEnabled binding, disabled until one is set.
            saveMenu.SetEnabled(saveButtonEnabled);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the save item is handled here; every other item goes to the base
            // implementation.
            if (item.ItemId == Resource.Id.save)
            {
                OnSaveClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.activity_contractor_validate_bank_accounts;
        }

        protected override void OnActivityCreate()
        {
            errorView = FindViewById<ErrorView>(Resource.Id.contractorsEditError);
            hintTextView = FindViewById<SpecialTextView>(Resource.Id.ContractorValidationHint);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.contractorValidationList);

            // The layout manager takes the injected log, so the log field must be set by the time
            // OnActivityCreate runs.
            var layoutManager = new BaseLinearLayoutManager(this, false, log);
            recyclerView.SetLayoutManager(layoutManager);
        }
    }
}
