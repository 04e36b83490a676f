/*
 * Extends BaseListAdapter with drag-to-reorder rows. Each bound row shows a drag handle whose
 * touch starts a drag on the ItemTouchHelper passed to SetDragListener, and OnItemMove moves the
 * item within the underlying list. SetDragListener must be called before a handle is touched.
 */
using System.Collections.Generic;
using Android.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI.TouchImageView;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public abstract class DragAndDropBaseListAdapter<T> : BaseListAdapter<T>, IItemTouchHelperAdapter
    {
        ItemTouchHelper listener;

        protected DragAndDropBaseListAdapter(Activity activity, IEnumerable<T> listSource)
            : base(activity, listSource)
        { }
        
        protected abstract View GetDragView(BaseListAdapter<T>.BaseViewHolder<T> holder);

        public void SetDragListener(ItemTouchHelper dragListener)
        {
            listener = dragListener;
        }

        public virtual bool OnItemMove(int fromPosition, int toPosition)
        {
            // The list is edited in place, so the Items setter and its full refresh are bypassed.
            // For example, [A,B,C] moved from 0 to 2 becomes [B,C,A], and only NotifyItemMoved is
            // sent.
            var item = Items[fromPosition];
            Items.RemoveAt(fromPosition);
            Items.Insert(toPosition, item);
            NotifyItemMoved(fromPosition, toPosition);

            return true;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            var dragView = GetDragView(holder as BaseListAdapter<T>.BaseViewHolder<T>);
            dragView.Visibility = ViewStates.Visible;
            dragView.SetOnTouchListener(new TouchImageView.TouchListener
                ((view2, event2) =>
                {
                    if (event2.Action == MotionEventActions.Down || event2.Action == MotionEventActions.Up)
                        this.listener.StartDrag(holder);
                    // Returning false leaves the touch event unconsumed, so the view keeps its
                    // normal handling.
                    return false;
                }
            ));
        }
    }
}
