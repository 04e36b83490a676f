/*
 * Screen for adding a contractor group. The name field is bound to Model.GroupName, and the
 * toolbar save item, retitled for adding, is enabled according to Model.CanSave. Tapping it raises
 * OnSaveClick, which the binder routes to Model.Save. Validation errors from the model are shown
 * in the ErrorView.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Groups;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class CreateContractorGroupActivity : 
    BaseElbaActivity<CreateContractorGroupViewModel>
    {
        private IMenuItem saveMenu;
        private ErrorView errorView;
        private LabeledEditText groupNameLabeledEditText;

        protected override int GetLayoutId()
        {
            return Resource.Layout.create_contractor_group;
        }

        protected override void OnActivityCreate()
        {
            this.errorView = this.FindViewById<ErrorView>(Resource.Id.error_views);
            this.groupNameLabeledEditText = this.FindViewById<LabeledEditText>(Resource.Id.new_group_name);
        }
        public override void Bind(ModelBinder binder)
        {
            // The binder adds its handler to OnSaveClick, so a tap on the menu item ends up
            // calling Model.Save.
            binder.BindAction(action => OnSaveClick += action, () => Model.Save());
            binder.Bind(() => this.groupNameLabeledEditText.Text, () => Model.GroupName);
            binder.Bind(() => saveButtonEnabled, () => Model.CanSave);
            // Subscribes directly to the model's validation event. Every new error list replaces
            // what errorView shows.
            Model.validation.updateErrorList += list => this.errorView.Errors = list;
        }

        /// <summary>
        /// Before the options menu exists, the getter reports true and the setter is a no-op.
        /// </summary>
        private bool saveButtonEnabled
        {
            get => this.saveMenu == null || this.saveMenu.IsEnabled;
            set => this.saveMenu?.SetEnabled(value);
        }

        /// <summary>
        /// Empty default delegate, so raising it with no subscribers is harmless.
        /// </summary>
        public event Action OnSaveClick = () => { };

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.action_save, menu);
            this.saveMenu = menu.FindItem(Resource.Id.action_save);
            // Reuses the shared save menu resource but relabels the item and starts it disabled
            // until CanSave enables it.
            this.saveMenu.SetTitle("Добавить");
            this.saveMenu.SetEnabled(false);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the save item is consumed here. Other items fall through to the base class.
            if (item.ItemId == Resource.Id.action_save)
            {
                OnSaveClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
