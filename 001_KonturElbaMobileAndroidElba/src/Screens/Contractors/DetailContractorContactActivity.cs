/*
 * Shows one contractor contact for viewing and sends the user's actions to the view model.
 * OnActivityCreate looks up the labeled views in the layout that GetLayoutId names. Bind then
 * connects their text, visibility and clicks to DetailContractorContactViewModel, and it reads the
 * fields OnActivityCreate set. The edit menu item reaches the model only indirectly:
 * OnOptionsItemSelected raises OnEditClick, and Bind has subscribed EditContact to that event.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    using Android.App;
    using Android.Content.PM;
    using Android.Views;
    using Android.Widget;
    using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
    using Kontur.Elba.Mobile.AndroidElba.UI;
    using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
    using Kontur.Elba.Mobile.Core.Business.Contractors;
    using Kontur.Elba.Mobile.Core.Helpers;
    using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
    using System;

    /// <summary>
    /// Listing orientation and screen size as handled changes keeps Android from recreating the
    /// activity on rotation, so the looked-up views and the bindings stay in place.
    /// </summary>
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class DetailContractorContactActivity : BaseElbaActivity<DetailContractorContactViewModel>
    {
        private LabeledTextView nameLabeledTextView;
        private LabeledTextView representativePostLabeledTextView;
        private LabeledTextView phoneLabeledTextView;
        private LabeledTextView emailLabeledTextView;
        private Button deleteButton;

        /// <summary>
        /// The event starts with an empty handler, so the menu can raise it without a null check,
        /// even before Bind adds the model's handler.
        /// </summary>
        public event Action OnEditClick = delegate { };

        protected override void OnActivityCreate()
        {
            this.nameLabeledTextView =
                this.FindViewById<LabeledTextView>(Resource.Id.nameLabeledTextView);
            this.representativePostLabeledTextView =
                this.FindViewById<LabeledTextView>(Resource.Id.representativePostLabeledTextView);
            this.phoneLabeledTextView =
                this.FindViewById<LabeledTextView>(Resource.Id.phoneLabeledTextView);
            this.emailLabeledTextView =
                this.FindViewById<LabeledTextView>(Resource.Id.emailLabeledTextView);
            this.deleteButton =
                this.FindViewById<Button>(Resource.Id.deleteButton);
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.ActivityDetailContractorContact;
        }

        public override void Bind(ModelBinder binder)
        {
            binder.Bind(() => this.nameLabeledTextView.Text, () => this.Model.Contact.Name);
            binder.Bind(() => this.representativePostLabeledTextView.Text, () => this.Model.Contact.RepresentativePost);
            binder.Bind(() => this.phoneLabeledTextView.LinkList, () => this.Model.PhoneLinks);
            // The phone row is shown only when the contact's phone is filled, and its content
            // comes from PhoneLinks rather than from the raw phone text.
            binder.Bind(() => this.phoneLabeledTextView.Visibility, () => this.Model.Contact.Phone.IsFilled().ToVisible());
            // Each tapped link passes its own number to CallPhone, so the call goes to the link
            // that was tapped.
            binder.BindAction<string>(action => this.phoneLabeledTextView.LinkClicked = action, phoneNumber => this.Model.CallPhone(phoneNumber));
            binder.Bind(() => this.emailLabeledTextView.Text, () => this.Model.Contact.Email);

            binder.BindAction(this.emailLabeledTextView.OnClick(), () => this.Model.SendEmail());
            binder.BindAction(action => this.OnEditClick += action, () => this.Model.EditContact());
            binder.BindAction(this.deleteButton.OnClick(), () => this.Model.DeleteContact());
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.EditMenu, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the edit item is handled here, and any other item id falls through to the base
            // activity.
            if (item.ItemId == Resource.Id.menuEdit)
            {
                this.OnEditClick();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
