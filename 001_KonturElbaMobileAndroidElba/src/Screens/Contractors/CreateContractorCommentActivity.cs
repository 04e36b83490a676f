/*
 * Screen for writing a contractor comment. The text field is bound to Model.CommentText, and the
 * enabled state of the toolbar save item follows Model.CanSave. Tapping that item raises
 * OnSaveClick, which the binder connects to Model.Save.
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
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class CreateContractorCommentActivity : BaseElbaActivity<CreateContractorCommentViewModel>
    {
        private LabeledEditText editText;
        private IMenuItem saveMenu;

        protected override void OnActivityCreate()
        {
            this.editText = FindViewById<LabeledEditText>(Resource.Id.input_management_comment_text);
        }
        protected override int GetLayoutId()
        {
            return Resource.Layout.create_contractor_comment;
        }

        /// <summary>
        /// Until OnCreateOptionsMenu has created the menu, the getter reports true and the setter
        /// does nothing.
        /// </summary>
        private bool SaveButtonIsEnabled
        {
            get => saveMenu == null || saveMenu.IsEnabled;
            set => saveMenu?.SetEnabled(value);
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => editText.Text, () => Model.CommentText);
            binder.Bind(() => SaveButtonIsEnabled, () => Model.CanSave);

            binder.BindAction(action => OnSaveClick += action, () => this.Model.Save());

        }

        /// <summary>
        /// Starts as an empty delegate, so raising it before Bind adds a handler does nothing
        /// instead of throwing.
        /// </summary>
        public event Action OnSaveClick = () => { };

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.action_save, menu);
            this.saveMenu = menu.FindItem(Resource.Id.action_save);
            // The save item starts disabled. Later changes come only through the CanSave binding
            // on SaveButtonIsEnabled.
            this.saveMenu.SetEnabled(false);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the save item is handled here. Every other item, such as home or back, goes to
            // the base class.
            if (item.ItemId == Resource.Id.action_save)
            {
                OnSaveClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
