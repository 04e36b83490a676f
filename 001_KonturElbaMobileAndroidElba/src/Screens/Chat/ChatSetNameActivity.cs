/*
 * Lets the user enter a name for the chat, in one of two modes read from
 * ChatSetNameViewModel.ModelMode. Popup mode shows a top margin and a start button under the name
 * field; Default mode swaps the home indicator for a close icon and adds a save item to the menu.
 * Both the button and the menu item end in SaveName through the binder, and the hint and button
 * state come from the model.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.Storage;
using SimpleContainer.Infection;
using System;
using System.Runtime.CompilerServices;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode=SoftInput.AdjustResize, ConfigurationChanges=ConfigChanges.ScreenSize|ConfigChanges.Orientation)]
	public class ChatSetNameActivity: BaseElbaActivity<ChatSetNameViewModel>
	{
		private View topMargin;
        private SpecialTextInputLayout nameWrapper;
        private SpecialEditText name;
        private Button startChatButton;
        /// <summary>
        /// Bound to SaveName in Bind and called from the save menu item, so the menu goes through
        /// the same binder path as the button.
        /// </summary>
        private Action onSaveClicked;

        protected override int GetLayoutId()
        {
            return Resource.Layout.chat_set_name;
        }

        protected override void OnActivityCreate()
        {
            topMargin = FindViewById<View>(Resource.Id.top_margin);
            nameWrapper = FindViewById<SpecialTextInputLayout>(Resource.Id.name_wrapper);
            name = FindViewById<SpecialEditText>(Resource.Id.chat_name);
            startChatButton = FindViewById<Button>(Resource.Id.start_chat_button);
		}

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => name.Text, () => Model.Name);
            // The top margin and the start button are both visible only in Popup mode; in Default
            // mode saving goes through the menu instead.
            binder.Bind(() => topMargin.Visibility, () => (Model.ModelMode == ChatSetNameViewModel.Mode.Popup).ToVisible());
            binder.Bind(() => startChatButton.Visibility, () => (Model.ModelMode == ChatSetNameViewModel.Mode.Popup).ToVisible());
            // The start button stays disabled until the model allows saving.
            binder.Bind(() => startChatButton.Enabled, () => Model.SaveNameButtonEnabled);
            binder.Bind(() => nameWrapper.Hint, () => Model.NamePlaceholder);

            binder.BindAction(startChatButton.OnClick(), () => Model.SaveName());
            binder.BindAction(a => onSaveClicked += a, () => Model.SaveName());

            if (Model.ModelMode == ChatSetNameViewModel.Mode.Default)
            {
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_blue_close);
            }
        }

        /// <summary>
        /// In Default mode the save menu is inflated and true is returned without calling base;
        /// other modes use the base menu only.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (Model.ModelMode == ChatSetNameViewModel.Mode.Default)
            {
                MenuInflater.Inflate(Resource.Menu.chat_challange_menu, menu);

                return true;
            }

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// action_save calls onSaveClicked, which does nothing if Bind has not attached a handler;
        /// other items go to base.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
			switch (item.ItemId)
			{
				case Resource.Id.action_save:
				{
                    onSaveClicked?.Invoke();

					return true;
                }
            }

			return base.OnOptionsItemSelected(item);
        }
    }
}
