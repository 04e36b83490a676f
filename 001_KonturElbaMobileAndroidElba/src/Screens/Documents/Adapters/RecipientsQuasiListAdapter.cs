/*
 * Builds one row per recipient string for a QuasiListAdapter, with a read-only text field and a
 * delete button, and returns no divider layout. Tapping the text raises Clicked and the delete
 * button raises DeleteClick, each with the row's string.
 */
using System;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters
{
	public class RecipientsQuasiListAdapter : QuasiListAdapter
	{
		public event Action<string> DeleteClick;
		public event Action<string> Clicked;

		private readonly LayoutInflater layoutInflater;

		public RecipientsQuasiListAdapter(LayoutInflater layoutInflater)
		{
			this.layoutInflater = layoutInflater;
		}

		public View GetView(object item)
		{
			var view = layoutInflater.Inflate(Resource.Layout.item_recipient, null, false);
			string data = (string) item;
			var customEdit = view.FindViewById<SpecialEditText>(Resource.Id.RecipientValue);
			customEdit.Text = data;
			customEdit.Focusable = false;
			// Turning off focus and using a Null input type keep the field from taking keyboard
			// input, so it acts as a tappable label.
			customEdit.InputType = Android.Text.InputTypes.Null;
			customEdit.Click += delegate { Clicked?.Invoke(data); };
			view.FindViewById<ImageButton>(Resource.Id.DeleteButton).SetOnClickListener(
				new OnClickListener(_ => DeleteClick?.Invoke(data)));
			return view;
		}

		public int? GetDividerLayoutId()
		{
			return null;
		}
	}
}
