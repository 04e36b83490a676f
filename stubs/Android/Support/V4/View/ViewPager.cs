// Stand-in for Android.Support.V4.View ViewPager and PagerAdapter (Xamarin.Android.Support.Core.UI): pages made by the adapter around the current one; changing page tells the page-change listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
	using View = Android.Views.View;

	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;

		/// <summary>
		/// Nothing in this stub runs these callbacks. Unlike the library's PagerAdapter, it has no
		/// NotifyDataSetChanged, so a pager never re-checks item positions after it makes its
		/// pages.
		/// </summary>
		readonly List<Action> observers = new List<Action>();

		protected PagerAdapter()
		{
		}

		public abstract int Count { get; }

		public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			throw new Java.Lang.UnsupportedOperationException("Required method instantiateItem was not overridden");
		}

		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			throw new Java.Lang.UnsupportedOperationException("Required method destroyItem was not overridden");
		}

		public virtual void StartUpdate(ViewGroup container)
		{
		}

		public virtual void FinishUpdate(ViewGroup container)
		{
		}

		public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
		}

		public virtual int GetItemPosition(Java.Lang.Object @object)
		{
			return PositionUnchanged;
		}

		internal void Observe(Action onChanged)
		{
			observers.Add(onChanged);
		}

		internal void StopObserving(Action onChanged)
		{
			observers.Remove(onChanged);
		}
	}

	public class ViewPager : ViewGroup
	{
		sealed class ItemInfo
		{
			public Java.Lang.Object Object;
			public int Position;
		}

		PagerAdapter adapter;
		readonly Action onChanged;
		readonly List<ItemInfo> items = new List<ItemInfo>();
		readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
		int currentItem;
		/// <summary>
		/// The limit is fixed at 1 because this stub has no setter, unlike the library's
		/// OffscreenPageLimit.
		/// </summary>
		int offscreenPageLimit = 1;
		bool populatePending;

		public ViewPager(Context context) : base(context)
		{
			onChanged = DataSetChanged;
		}

		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			onChanged = DataSetChanged;
		}

		protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			onChanged = DataSetChanged;
		}

		public PagerAdapter Adapter
		{
			get { return adapter; }
			set
			{
				if (adapter != null)
				{
					adapter.StopObserving(onChanged);
					adapter.StartUpdate(this);
					foreach (var item in items)
						adapter.DestroyItem(this, item.Position, item.Object);
					adapter.FinishUpdate(this);
					items.Clear();
					RemoveAllViews();
				}
				adapter = value;
				currentItem = 0;
				if (adapter != null)
				{
					adapter.Observe(onChanged);
					SchedulePopulate();
				}
			}
		}

		/// <summary>True for a page the pager holds around the current one (off the screen, beside it); false for the current page and any other child.</summary>
		internal bool IsOffScreenPage(View child)
		{
			var current = items.FirstOrDefault(i => i.Position == currentItem);
			return adapter != null && items.Any(i => i != current && adapter.IsViewFromObject(child, i.Object))
				&& (current == null || !adapter.IsViewFromObject(child, current.Object));
		}

		public int CurrentItem
		{
			get { return currentItem; }
			set { SetCurrentItem(value, true); }
		}

		// Moves to a page: the listeners hear of a new current page at once, the pages around it are made on the UI thread's next turn.
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			// smoothScroll is ignored, so the page changes with no animation, unlike the library.
			if (adapter == null || adapter.Count <= 0)
				return;
			item = Math.Max(0, Math.Min(adapter.Count - 1, item));
			if (item == currentItem && items.Count > 0)
				return;
			bool changed = item != currentItem;
			currentItem = item;
			if (changed)
			{
				foreach (var listener in listeners.ToArray())
					listener.OnPageSelected(item);
				PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
			}
			SchedulePopulate();
		}

		void SchedulePopulate()
		{
			if (populatePending)
				return;
			populatePending = true;
			new Handler(Looper.MainLooper).Post(() =>
			{
				populatePending = false;
				Populate();
			});
		}

		void DataSetChanged()
		{
			if (adapter == null)
				return;
			adapter.StartUpdate(this);
			foreach (var item in items.ToArray())
			{
				int newPosition = adapter.GetItemPosition(item.Object);
				if (newPosition == PagerAdapter.PositionNone)
				{
					items.Remove(item);
					adapter.DestroyItem(this, item.Position, item.Object);
				}
				else if (newPosition != PagerAdapter.PositionUnchanged)
					item.Position = newPosition;
			}
			adapter.FinishUpdate(this);
			currentItem = Math.Max(0, Math.Min(currentItem, adapter.Count - 1));
			SchedulePopulate();
		}

		void Populate()
		{
			if (adapter == null)
				return;
			int count = adapter.Count;
			int start = Math.Max(0, currentItem - offscreenPageLimit);
			int end = Math.Min(count - 1, currentItem + offscreenPageLimit);
			adapter.StartUpdate(this);
			foreach (var item in items.ToArray())
			{
				if (item.Position < start || item.Position > end)
				{
					items.Remove(item);
					adapter.DestroyItem(this, item.Position, item.Object);
				}
			}
			for (int position = start; position <= end; position++)
			{
				if (items.Any(i => i.Position == position))
					continue;
				items.Add(new ItemInfo { Object = adapter.InstantiateItem(this, position), Position = position });
			}
			var current = items.FirstOrDefault(i => i.Position == currentItem);
			adapter.SetPrimaryItem(this, currentItem, current?.Object);
			adapter.FinishUpdate(this);
		}

		public void AddOnPageChangeListener(IOnPageChangeListener listener)
		{
			listeners.Add(listener);
		}

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			// A drag is never intercepted, so pages cannot be swiped as they can in the library.
			return false;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			return adapter != null && adapter.Count > 0;
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new LayoutParams();
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
		{
			return GenerateDefaultLayoutParams();
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams() : base(MatchParent, MatchParent)
			{
			}

			public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
			{
			}
		}

		public interface IOnPageChangeListener : IJavaObject
		{
			/// <summary>
			/// Only page selection is reported. The library's listener also gets OnPageScrolled and
			/// OnPageScrollStateChanged.
			/// </summary>
			void OnPageSelected(int position);
		}

		public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
		{
			public SimpleOnPageChangeListener()
			{
			}

			public virtual void OnPageSelected(int position)
			{
			}
		}

		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position)
			{
				Position = position;
			}

			public int Position { get; }
		}
	}
}
