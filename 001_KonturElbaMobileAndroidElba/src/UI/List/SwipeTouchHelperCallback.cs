/*
 * ItemTouchHelper callback that lets a row be swiped toward its start edge to reveal delete and
 * edit buttons instead of being removed. While swiping, OnChildDraw moves only the row's
 * foreground view, and once the drag passes 60% of the combined button width it snaps to exactly
 * that width. Each draw installs a touch listener on the RecyclerView that, on a release with
 * buttons shown or a press with no row open, reports the row's adapter position when the touch
 * lands inside the delete or edit frame. Any other touch while a row is open redraws it closed and
 * notifies the adapter. OnSelectedChanged sets the foreground and button width that drawing relies
 * on.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Kontur.Elba.Mobile.AndroidElba.UI.TouchImageView;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
	public class SwipeTouchHelperCallback: ItemTouchHelper.Callback
	{
		private ButtonsState buttonShowedState = ButtonsState.GONE;
		private  Action<int> onDeleteClicked;
		private  Action<int> onEditClicked;
		private ViewGroup foregroundView;
		private ViewGroup backgroundView;

		private readonly Android.Support.V7.Widget.RecyclerView.Adapter adapter;
		private ISwipeableViewHolder swipedViewHolder;
		private int buttonsWidth;
		private View deleteFrame;
		private View editFrame;
		/// <summary>
		/// With 200 px of buttons, dX must go below -120 for the buttons to count as shown.
		/// </summary>
		private const double FOR_FULL_VISIBLE_BUTTONS = 0.6;

		enum ButtonsState {
			GONE,
			VISIBLE
		}
		public SwipeTouchHelperCallback(Android.Support.V7.Widget.RecyclerView.Adapter adapter, Action<int> onDeleteClicked, Action<int> onEditClicked = null)
		{
			this.adapter = adapter;
			this.onDeleteClicked = onDeleteClicked;
			this.onEditClicked = onEditClicked;
		}

		public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
		{
			// No drag directions, and swipe only toward the Start edge.
			return MakeMovementFlags(0, ItemTouchHelper.Start);
		}

		public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
		{
			return false;
		}

		/// <summary>
		/// A finished swipe triggers nothing, so rows stay in the adapter.
		/// </summary>
		public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
		{

		}

		public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
		{
			base.OnSelectedChanged(viewHolder, actionState);

			// viewHolder is null when selection ends, so the last row's views stay stored; a
			// non-null holder must implement ISwipeableViewHolder or the cast throws.
			if (viewHolder != null)
			{
				ISwipeableViewHolder itemViewHolder = (ISwipeableViewHolder)viewHolder;
				foregroundView = itemViewHolder.GetViewForeground();
				backgroundView = itemViewHolder.GetViewBackground();
				this.buttonsWidth = deleteFrame.Width + editFrame.Width;
			}
		}

		public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX,
			float dY, int actionState, bool isCurrentlyActive)
		{
			// Example: buttonsWidth 200 and dX -150 gives VISIBLE because -150 < -120, while dX
			// -100 gives GONE.
			this.buttonShowedState = dX < -buttonsWidth * FOR_FULL_VISIBLE_BUTTONS ? ButtonsState.VISIBLE : ButtonsState.GONE;
			if (actionState == ItemTouchHelper.ActionStateSwipe)
			{
				if (buttonShowedState == ButtonsState.VISIBLE)
				{
					// dX = -buttonsWidth also assigns dX, drawing the foreground exactly the
					// button width to the left so both buttons stay fully shown.
					ItemTouchHelper.Callback.DefaultUIUtil.OnDraw(c, recyclerView, foregroundView, dX = -buttonsWidth, dY,
						actionState, isCurrentlyActive);
				}
				else
				{
					ItemTouchHelper.Callback.DefaultUIUtil.OnDraw(c, recyclerView, foregroundView, dX, dY, actionState, isCurrentlyActive);
				}
			}

			// A new listener replaces the old one on every draw, so the listener in effect holds
			// the latest viewHolder, canvas and dX.
			recyclerView.SetOnTouchListener(new TouchListener((v, e) => {
				if ((buttonShowedState == ButtonsState.VISIBLE && e.Action == MotionEventActions.Up) || (e.Action == MotionEventActions.Down && swipedViewHolder == null))
				{
					swipedViewHolder = (ISwipeableViewHolder) viewHolder;
					var rectDelete = new Rect();
					deleteFrame.GetGlobalVisibleRect(rectDelete);
					var rectEdit = new Rect();
					editFrame.GetGlobalVisibleRect(rectEdit);
					var touchPosition = new Point((int)e.RawX, (int)e.RawY);
					// Bounds are compared strictly, so a touch exactly on a frame edge matches
					// neither button.
					if (touchPosition.X < rectDelete.Right && touchPosition.X > rectDelete.Left
					    && touchPosition.Y < rectDelete.Bottom && touchPosition.Y > rectDelete.Top)
					{
						onDeleteClicked?.Invoke(swipedViewHolder.GetAdapterPosition());
					}
					else if (touchPosition.X < rectEdit.Right && touchPosition.X > rectEdit.Left
					                                          && touchPosition.Y < rectEdit.Bottom && touchPosition.Y > rectEdit.Top)
					{
						onEditClicked?.Invoke(swipedViewHolder.GetAdapterPosition());
					}
				}
				else if (swipedViewHolder != null)
				{
					// Closes the open row by drawing its foreground back at 0, asks the adapter to
					// rebind it, then clears the open state.
					ItemTouchHelper.Callback.DefaultUIUtil.OnDraw(c, recyclerView, swipedViewHolder.GetViewForeground(),
						dX = 0, dY, actionState, isCurrentlyActive);
					adapter.NotifyItemChanged(swipedViewHolder.GetAdapterPosition());
					swipedViewHolder = null;
					buttonShowedState = ButtonsState.GONE;
				}

				// Returning false leaves the touch to the RecyclerView's normal handling.
				return false;
			}));
		}

		public override bool IsItemViewSwipeEnabled
		{
			// Swiping is allowed on every row.
			get { return true; }
		}
	}
}
