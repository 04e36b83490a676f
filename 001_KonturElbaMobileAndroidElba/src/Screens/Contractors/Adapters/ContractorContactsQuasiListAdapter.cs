/*
 * Renders one contractor contact per row. Name, post, phone and e-mail each appear only when
 * filled, so empty fields take no space. A separator between the identity part (name or post) and
 * the contact part (phone or e-mail) shows only when both parts have something in them. The
 * trailing arrow follows ShowArrow, which the owner can switch off.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using MobileContractorContact = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors.MobileContractorContact;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters
{
    public class ContractorContactsQuasiListAdapter : QuasiListAdapter
    {
        private readonly LayoutInflater layoutInflater;

        /// <summary>
        /// Defaults to true and is read on every GetView call, so a change affects only rows built
        /// after it.
        /// </summary>
        public bool ShowArrow { get; set; } = true;

        public ContractorContactsQuasiListAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        public View GetView(object item)
        {
            var view = layoutInflater.Inflate(Resource.Layout.contractor_contact_list_item, null);
            var contact = (MobileContractorContact) item;
            // With no Context, the bare view is returned and none of its fields are filled.
            if (view?.Context == null)
            {
                return view;
            }

            var nameView = view.FindViewById<TextView>(Resource.Id.ContractorContactListItemName);
            var positionView = view.FindViewById<TextView>(Resource.Id.ContractorContactListItemPosition);
            var phoneSeparatorView = view.FindViewById<View>(Resource.Id.ContractorContactListItemPhoneSeparator);
            var phoneView = view.FindViewById<TextView>(Resource.Id.ContractorContactListItemPhone);
            var mailView = view.FindViewById<TextView>(Resource.Id.ContractorContactListItemMail);
            var arrowView = view.FindViewById<ImageView>(Resource.Id.contractorListItemArrow);

            nameView.Visibility = contact.Name.IsFilled().ToVisible();
            nameView.Text = contact.Name;

            positionView.Visibility = contact.RepresentativePost.IsFilled().ToVisible();
            positionView.Text = contact.RepresentativePost;

            phoneView.Visibility = contact.Phone.IsFilled().ToVisible();
            phoneView.Text = contact.Phone;

            mailView.Visibility = contact.Email.IsFilled().ToVisible();
            mailView.Text = contact.Email;

            // For example, with name filled, post empty, phone empty and e-mail filled, the test
            // is (true||false)&&(false||true) = true, so the separator shows. With only a name and
            // no phone or e-mail it stays hidden.
            phoneSeparatorView.Visibility = ((contact.Name.IsFilled() || contact.RepresentativePost.IsFilled()) && (contact.Phone.IsFilled() || contact.Email.IsFilled())).ToVisible();

            arrowView.Visibility = ShowArrow.ToVisible();

            return view;
        }

        public int? GetDividerLayoutId()
        {
            return null;
        }
    }
}
