// Stand-in for the adapter views of Android.Widget (Mono.Android): IAdapter, BaseAdapter, AdapterView, AbsListView, GridView, Spinner, DatePicker; the views hold one child per item (the spinner its selected item) and rebuild them when the data changes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public interface IAdapter : IJavaObject
	{
		int Count { get; }

		Java.Lang.Object GetItem(int position);

		long GetItemId(int position);

		View GetView(int position, View convertView, ViewGroup parent);
	}

	public interface IListAdapter : IAdapter
	{
	}

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		readonly List<Action> changed = new List<Action>();

		protected BaseAdapter()
		{
		}

		public abstract int Count { get; }

		public abstract Java.Lang.Object GetItem(int position);

		public abstract long GetItemId(int position);

		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			return GetView(position, convertView, parent);
		}

		public virtual void NotifyDataSetChanged()
		{
			foreach (var observer in changed.ToArray())
				observer();
		}

		internal void Observe(Action onChanged)
		{
			changed.Add(onChanged);
		}

		internal void StopObserving(Action onChanged)
		{
			changed.Remove(onChanged);
		}
	}

	public abstract class AdapterView : ViewGroup
	{
		public const int InvalidPosition = -1;
		public const long InvalidRowId = long.MinValue;

		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		internal abstract IAdapter RawAdapter { get; }

		public int Count
		{
			get { return RawAdapter == null ? 0 : RawAdapter.Count; }
		}

		public long GetItemIdAtPosition(int position)
		{
			var adapter = RawAdapter;
			return adapter == null || position < 0 ? InvalidRowId : adapter.GetItemId(position);
		}

		int selectedPosition = InvalidPosition;

		public virtual int SelectedItemPosition
		{
			get { return selectedPosition; }
		}

		internal void SetSelectedPositionInternal(int position)
		{
			selectedPosition = position;
		}

		public IOnItemSelectedListener OnItemSelectedListener { get; set; }

		// Shows the adapter's view of an item as a child (taken from any other parent first).
		internal void AddItemView(View child)
		{
			if (child == null)
				return;
			if (child.Parent != null)
				((ViewGroup)child.Parent).RemoveView(child);
			AddView(child);
		}

		public interface IOnItemSelectedListener : IJavaObject
		{
			void OnItemSelected(AdapterView parent, View view, int position, long id);

			void OnNothingSelected(AdapterView parent);
		}
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public abstract T Adapter { get; set; }

		internal override IAdapter RawAdapter
		{
			get { return Adapter; }
		}

		public abstract void SetSelection(int position);
	}

	// A list or grid: one child per item, made by the adapter.
	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		IListAdapter adapter;

		protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		// The item count is read at once; the item views are made on the UI thread's next turn, as a layout pass would.
		public override IListAdapter Adapter
		{
			get { return adapter; }
			set
			{
				(adapter as BaseAdapter)?.StopObserving(SchedulePopulate);
				adapter = value;
				(adapter as BaseAdapter)?.Observe(SchedulePopulate);
				itemCount = adapter == null ? 0 : adapter.Count;
				SchedulePopulate();
			}
		}

		int itemCount;
		bool populatePending;

		void SchedulePopulate()
		{
			if (populatePending)
				return;
			populatePending = true;
			new Handler(Looper.MainLooper).Post(Populate);
		}

		void Populate()
		{
			populatePending = false;
			RemoveAllViews();
			if (adapter == null)
				return;
			itemCount = adapter.Count;
			for (int i = 0; i < itemCount; i++)
				AddItemView(adapter.GetView(i, null, this));
		}

		public override void SetSelection(int position)
		{
			// Only the position is stored here; nothing scrolls as it does on the platform.
			SetSelectedPositionInternal(position);
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}
	}

	/// <summary>
	/// No columns are laid out: items are measured and placed as the base group does, all at its
	/// top-left padding corner.
	/// </summary>
	public class GridView : AbsListView
	{
		public GridView(Context context) : base(context, null, 0, 0)
		{
		}

		public GridView(Context context, IAttributeSet attrs) : base(context, attrs, 0, 0)
		{
		}

		public GridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr, 0)
		{
		}

		public GridView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected GridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}

	public enum SpinnerMode
	{
		Dropdown = 1,
	}

	// A spinner shows its selected item; choosing another (SetSelection) tells the listener on the next turn of the UI thread.
	public class Spinner : AdapterView<ISpinnerAdapter>
	{
		ISpinnerAdapter adapter;
		int notifiedPosition = InvalidPosition;
		bool notifyPosted;

		public Spinner(Context context) : this(context, SpinnerMode.Dropdown)
		{
		}

		/// <summary>
		/// The mode is ignored, as is the popup theme in the longest constructor.
		/// </summary>
		public Spinner(Context context, SpinnerMode mode) : base(context, null, 0, 0)
		{
		}

		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs, 0, 0)
		{
		}

		public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr, 0)
		{
		}

		public Spinner(Context context, IAttributeSet attrs, int defStyleAttr, SpinnerMode mode) : base(context, attrs, defStyleAttr, 0)
		{
		}

		public Spinner(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes, SpinnerMode mode) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		public Spinner(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes, SpinnerMode mode, Resources.Theme popupTheme) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override ISpinnerAdapter Adapter
		{
			get { return adapter; }
			set
			{
				(adapter as BaseAdapter)?.StopObserving(OnDataChanged);
				adapter = value;
				(adapter as BaseAdapter)?.Observe(OnDataChanged);
				notifiedPosition = InvalidPosition;
				SetSelectedPositionInternal(adapter != null && adapter.Count > 0 ? 0 : InvalidPosition);
				ShowSelected();
			}
		}

		void OnDataChanged()
		{
			int count = adapter == null ? 0 : adapter.Count;
			if (SelectedItemPosition >= count)
				SetSelectedPositionInternal(count > 0 ? count - 1 : InvalidPosition);
			else if (SelectedItemPosition == InvalidPosition && count > 0)
				SetSelectedPositionInternal(0);
			ShowSelected();
		}

		void ShowSelected()
		{
			RemoveAllViews();
			int position = SelectedItemPosition;
			if (adapter != null && position >= 0 && position < adapter.Count)
				AddItemView(adapter.GetView(position, null, this));
			PostSelectionNotification();
		}

		void PostSelectionNotification()
		{
			if (notifyPosted)
				return;
			notifyPosted = true;
			new Handler(Looper.MainLooper).Post(() =>
			{
				notifyPosted = false;
				int position = SelectedItemPosition;
				if (position == notifiedPosition)
					return;
				notifiedPosition = position;
				if (position == InvalidPosition)
					OnItemSelectedListener?.OnNothingSelected(this);
				else
					OnItemSelectedListener?.OnItemSelected(this, SelectedView, position, GetItemIdAtPosition(position));
			});
		}

		public View SelectedView
		{
			get { return ChildCount > 0 ? GetChildAt(0) : null; }
		}

		public override void SetSelection(int position)
		{
			SetSelection(position, false);
		}

		public void SetSelection(int position, bool animate)
		{
			if (adapter == null || position < 0 || position >= adapter.Count)
				return;
			SetSelectedPositionInternal(position);
			ShowSelected();
		}
	}

	/// <summary>A date picker: its date stands in a text field (dd.MM.yyyy) that the user types over; a date it cannot read keeps the one it opened on.</summary>
	public class DatePicker : FrameLayout
	{
		readonly System.DateTime initial = System.DateTime.Today;
		readonly EditText field;

		public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			field = new EditText(context);
			AddView(field);
		}

		internal DatePicker(Context context, int year, int month, int dayOfMonth) : this(context, null)
		{
			initial = new System.DateTime(year, month + 1, dayOfMonth);
			field.Text = initial.ToString("dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture);
		}

		System.DateTime Date
		{
			get
			{
				System.DateTime date;
				return System.DateTime.TryParseExact(field.Text, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date) ? date : initial;
			}
		}

		public int Year => Date.Year;

		/// <summary>Zero-based, as on Android.</summary>
		public int Month => Date.Month - 1;

		public int DayOfMonth => Date.Day;
	}
}
