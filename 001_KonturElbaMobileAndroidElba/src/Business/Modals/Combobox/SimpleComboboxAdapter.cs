/*
 * Feeds a combobox list with rows built from one shared item layout, and leaves each row's inner
 * content and the divider choice to subclasses. SetData stores the wrapped items after the
 * OnSetData hook, and GetView, Count and GetRealItem all read that array, so SetData must run
 * before the list asks for rows. GetView reuses recycled rows, sets the divider and selection
 * indicator, and swaps the inner content only when the subclass returns a different view.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Object = Java.Lang.Object;

namespace Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox
{
	public abstract class SimpleComboboxAdapter<TData> : BaseAdapter, IComboboxListAdapter<TData>
	{
		private ComboboxDataWrap<TData>[] items;
		private LayoutInflater layoutInflater;

		public virtual void SetData(ComboboxDataWrap<TData>[] data)
		{
			items = OnSetData(data);
		}

		/// <summary>
		/// Hook for subclasses to filter or reorder items; the base returns the array unchanged.
		/// </summary>
		protected virtual ComboboxDataWrap<TData>[] OnSetData(ComboboxDataWrap<TData>[] data)
		{
			return data;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override Object GetItem(int position)
		{
			return null;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			if (convertView == null)
			{
				// The inflater is taken lazily from the activity kept by ActivityKeeper and cached
				// for later rows.
				if(layoutInflater == null)
					layoutInflater = ActivityKeeper.Instance.Activity.LayoutInflater;
				convertView = layoutInflater.Inflate(Resource.Layout.select_combobox_item, parent, false);
			}

			var divider = convertView.FindViewById(Resource.Id.divider);
			// With three items, position 2 is the last row, so its divider is hidden while rows 0
			// and 1 show one.
			if (NeedDivider)
				divider.Visibility =
					position == Count - 1 ? ViewStates.Gone : ViewStates.Visible;
			else
				divider.Visibility = ViewStates.Gone;

			initContainer(convertView, position);

			var indicator = convertView.FindViewById<ImageView>(Resource.Id.selected_indicator);
			indicator.Visibility = items[position].Selected.ToVisible();

			return convertView;
		}

		private void initContainer(View convertView, int position)
		{
			var container = convertView.FindViewById<FrameLayout>(Resource.Id.container);
			var oldChild = container.GetChildAt(0);
			var newChild = GetContent(
				layoutInflater,
				oldChild,
				container,
				items[position].Data
			);

			if (oldChild == null)
			{
				container.AddView(newChild);
				return;
			}

			// GetContent receives the old child so it can refill and return it; only a different
			// view replaces it.
			if (oldChild != newChild)
			{
				container.RemoveAllViews();
				container.AddView(newChild);
			}
		}

		protected abstract View GetContent(LayoutInflater layoutInflater, View convertView, ViewGroup parent, TData data);

		protected abstract bool NeedDivider { get; }

		public override int Count => items.Length;

		public TData GetRealItem(int position)
		{
			return items[position].Data;
		}
	}
}
