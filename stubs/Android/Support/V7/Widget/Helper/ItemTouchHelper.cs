// Stand-in for Android.Support.V7.Widget.Helper.ItemTouchHelper (Xamarin.Android.Support.v7.RecyclerView): drag and swipe settings of a list; with no touch stream, a drag starts only when asked for.
using Android.Graphics;
using Android.Runtime;

namespace Android.Support.V7.Widget.Helper
{
	using View = Android.Views.View;

	public class ItemTouchHelper : RecyclerView.ItemDecoration
	{
		public const int Up = 1;
		public const int Down = 2;
		public const int Start = 16;
		public const int End = 32;
		public const int ActionStateIdle = 0;
		public const int ActionStateSwipe = 1;
		public const int ActionStateDrag = 2;

		/// <summary>
		/// AttachToRecyclerView installs no touch listener, so no swipe or long-press drag ever
		/// starts, and OnMove and OnSwiped are never called.
		/// </summary>
		readonly Callback callback;

		public ItemTouchHelper(Callback callback)
		{
			this.callback = callback;
		}

		/// <summary>Takes the list whose rows it moves; with no touch stream nothing follows until a drag is asked for.</summary>
		public void AttachToRecyclerView(RecyclerView recyclerView)
		{
		}

		public void StartDrag(RecyclerView.ViewHolder viewHolder)
		{
			// The library first checks that GetMovementFlags allows a drag; this stub does not.
			callback.OnSelectedChanged(viewHolder, ActionStateDrag);
		}

		public abstract class Callback : Java.Lang.Object
		{
			protected Callback()
			{
			}

			public static IItemTouchUIUtil DefaultUIUtil { get; } = new ItemTouchUIUtil();

			public static int MakeMovementFlags(int dragFlags, int swipeFlags)
			{
				return MakeFlag(ActionStateIdle, swipeFlags | dragFlags) | MakeFlag(ActionStateSwipe, swipeFlags) | MakeFlag(ActionStateDrag, dragFlags);
			}

			public static int MakeFlag(int actionState, int directions)
			{
				return directions << (actionState * 8);
			}

			public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

			public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

			public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

			public virtual bool IsLongPressDragEnabled
			{
				get { return true; }
			}

			public virtual bool IsItemViewSwipeEnabled
			{
				get { return true; }
			}

			public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
			{
			}

			public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
			{
				DefaultUIUtil.OnDraw(c, recyclerView, viewHolder.ItemView, dX, dY, actionState, isCurrentlyActive);
			}
		}

		sealed class ItemTouchUIUtil : Java.Lang.Object, IItemTouchUIUtil
		{
			public void OnDraw(Canvas c, RecyclerView recyclerView, View view, float dX, float dY, int actionState, bool isCurrentlyActive)
			{
				view.TranslationX = dX;
				view.TranslationY = dY;
			}
		}
	}

	public interface IItemTouchUIUtil : IJavaObject
	{
		void OnDraw(Canvas c, RecyclerView recyclerView, View view, float dX, float dY, int actionState, bool isCurrentlyActive);
	}
}
