/*
 * Binds a list of recipients into rows of the item_edit_recipient_email layout, each showing an
 * email and an optional NamePost line. The base adapter reads rows from the given ListSource and
 * asks this class for the layout id and a holder. The holder looks up both text views once and
 * refills them in UpdateData each time a row is bound.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters
{
	public class EditRecipientEmailListAdapter : ListSourceBaseListAdapter<EditRecipientViewModel.Recipient>
	{
		public EditRecipientEmailListAdapter(Activity context, ListSource<EditRecipientViewModel.Recipient> listSource) : base(context, listSource, null)
		{
		}

		protected override BaseViewHolder<EditRecipientViewModel.Recipient> GetViewHolder(View view, int viewType)
		{
			return new EditRecipientEmailViewHolder(view);
		}

		protected override int GetItemLayoutId(int viewType)
		{
			return Resource.Layout.item_edit_recipient_email;
		}

		private class EditRecipientEmailViewHolder : BaseViewHolder<EditRecipientViewModel.Recipient>
		{
			private readonly TextView emailTextView;
			private readonly TextView namePostTextView;

			public EditRecipientEmailViewHolder(View view) : base(view)
			{
				emailTextView = view.FindViewById<TextView>(Resource.Id.Email);
				namePostTextView = view.FindViewById<TextView>(Resource.Id.NamePost);
			}

			public override void UpdateData(EditRecipientViewModel.Recipient data)
			{
				emailTextView.Text = data.Email;
				namePostTextView.Text = data.NamePost;
				// The NamePost line is hidden when NamePost is not filled, so a recipient with
				// only an email takes a single text line.
				namePostTextView.Visibility = StringHelpers.IsFilled(data.NamePost).ToVisible();
			}
		}
	}
}
