/*
 * Base list adapter that shows ComboboxDataWrap<T> items as a text line with a checkmark for
 * selected items and divider lines; subclasses supply the text through GetText. Assigning Items
 * refreshes the list. Callers use GetRealItem for the wrapped item because GetItem returns null.
 */
using Android.Views;
using Android.Widget;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Modals
{
	public abstract class SimpleTextLineComboboxDataWrapAdapter<T> : BaseAdapter
	{
		private readonly LayoutInflater layoutInflater;

		private ComboboxDataWrap<T>[] items;

		public abstract string GetText(T item);

		public SimpleTextLineComboboxDataWrapAdapter(LayoutInflater layoutInflater)
		{
			this.layoutInflater = layoutInflater;
			// Starts as an empty array so Count is zero before Items is assigned.
			items = new ComboboxDataWrap<T>[0];
		}

		public ComboboxDataWrap<T> GetRealItem(int position)
		{
			return items[position];
		}
		
		public ComboboxDataWrap<T>[] Items
		{
			get => items;
			set
			{
				items = value;
				NotifyDataSetChanged();
			}
		}

		public override Object GetItem(int position)
		{
			return null;
		}

		public override long GetItemId(int position)
		{
			return position;
		}
		
		/// <summary>
		/// Reuses a recycled view when one is given, otherwise inflates a new one; child views are
		/// looked up on every call.
		/// </summary>
		public override View GetView(int position, View view, ViewGroup parent)
		{
			if (view == null)
			{
				view = layoutInflater.Inflate(Resource.Layout.ComboboxItemSimple, parent, false);
			}

			var itemText = view.FindViewById<TextView>(Resource.Id.comboboxItemTextTextView);
			var rightLine = view.FindViewById(Resource.Id.RightLine);
			var bottomLine = view.FindViewById(Resource.Id.BottomLine);
			var checkmark = view.FindViewById(Resource.Id.selectItemCheckmark);

			checkmark.Visibility = Items[position].Selected.ToVisible();
			itemText.Text = GetText(Items[position].Data);
			// The last row, e.g. position 2 of 3, shows the bottom line and hides the right line;
			// every other row does the opposite.
			bottomLine.Visibility = position == Count - 1 ? ViewStates.Visible : ViewStates.Gone;
			rightLine.Visibility = position == Count - 1 ? ViewStates.Gone : ViewStates.Visible;
			return view;
		}

		public override int Count => items.Length;
	}
}
