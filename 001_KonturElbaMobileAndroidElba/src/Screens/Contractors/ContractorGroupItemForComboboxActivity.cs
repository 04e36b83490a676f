/*
 * Fullscreen combobox for picking a contractor group, with search and a static floating button
 * that adds a new group on the spot. Tapping the button opens a dialog with a text field, and its
 * save button passes the typed name to addGroupAction. Bind registers the binder's handler on
 * addGroupAction, so Bind must have run before the dialog is saved. The handler validates the name
 * and shows an alert on failure. Otherwise it creates the group through GroupRepository and
 * force-selects it as the combobox choice.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Groups;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Validators;
using SimpleContainer.Infection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class ContractorGroupItemForComboboxActivity : 
    BaseFullscreenComboboxActivity<ContractorGroupItemForComboboxSelector>
    {
        /// <summary>
        /// Created on the first GetAdapter call and reused after that, so it stays tied to the
        /// Model.Items collection it was given then.
        /// </summary>
        ContractorGroupItemForComboboxSelectorAdapter adapter;
        AlertDialog.Builder alertDialogBuilder;
        /// <summary>
        /// Delegate chain that Bind fills in through the binder. The dialog's save button invokes
        /// it with the entered name, and it stays null until Bind has run.
        /// </summary>
        Action<string> addGroupAction;

        [Inject]
        ContractorGroupNameValidator contractorGroupNameValidator;
        [Inject]
        private GroupRepository groupRepository;

        /// <summary>
        /// Turns on the static floating button, which is handled by ClickOnStaticFAB, and the
        /// search field of the base combobox screen.
        /// </summary>
        protected override bool IsShowStaticFab => true;

        protected override bool showSearch => true;


        /// <summary>
        /// Builds a new dialog on every click. The LabeledEditText is wrapped in a FrameLayout so
        /// that FrameLayout.LayoutParams apply, with margins in pixels of 40 left, 48 top, 40 right
        /// and 10 bottom.
        /// </summary>
        protected override void ClickOnStaticFAB()
        {
            alertDialogBuilder = new AlertDialog.Builder(this);
            alertDialogBuilder.SetTitle("Укажите название новой группы");

            var frameLayout = new Android.Widget.FrameLayout(this);
            var editText = new LabeledEditText(this);
            editText.Hint = "Название новой группы";
            var layoutParams = new Android.Widget.FrameLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(40, 48, 40, 10);
            editText.LayoutParameters = layoutParams;
            frameLayout.AddView(editText);
            alertDialogBuilder.SetView(frameLayout);

            alertDialogBuilder.SetPositiveButton("Сохранить", (sender, args) =>
            {
                // Passes the raw text, which may be empty, to the handler registered in Bind.
                // Validation happens there, not here.
                addGroupAction(editText.Text);
            });
            // The cancel button only dismisses the dialog, so nothing is created.
            alertDialogBuilder.SetNegativeButton("Отменить", (sender, args) =>
            {
                // Nothing...
            });

            alertDialogBuilder.Show();
        }
        public override void Bind(ModelBinder binder)
        {
            base.Bind(binder);
            

            // The first lambda subscribes the binder-provided action to addGroupAction. The second
            // is the handler that runs with the new group name.
            binder.BindAction<string>(action => addGroupAction += action, newGroupName =>
            {
                var validationResult = contractorGroupNameValidator.Validate(newGroupName);
                // For an invalid name, only the first validation description is shown in an alert,
                // and no group is created.
                if (validationResult.IsError)
                    return new AlertActionResult(validationResult.Descriptions.First());

                // The group is created first so that its Id can be used. The item built from that
                // Id and the entered name is then force-selected, and ForceSelectItem's result is
                // what the handler returns.
                var contractorGroup = groupRepository.CreateContractorGroup(newGroupName);
                var groupDataForClick = new ContractorGroupItem(contractorGroup.Id, newGroupName);
                return Model.ForceSelectItem(new ComboboxDataWrap<ContractorGroupItemForComboboxSelector>()
                {
                    Data = new ContractorGroupItemForComboboxSelector(groupDataForClick),
                    Selected = true
                });
            });
        }

        protected override BaseFullscreenComboboxListAdapter<ContractorGroupItemForComboboxSelector> GetAdapter()
        {
            // Lazy initialisation: the first call builds the adapter over Model.Items, and later
            // calls return the same instance.
            return this.adapter ?? (adapter = new ContractorGroupItemForComboboxSelectorAdapter(this.LayoutInflater, this.Model.Items));
        }
    }
}
