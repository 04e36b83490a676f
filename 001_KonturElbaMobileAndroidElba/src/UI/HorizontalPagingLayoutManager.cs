/*
 * Horizontal layout manager that snaps one item per page through a PagerSnapHelper attached to the
 * given RecyclerView. When followPosition is on and scrolling settles, it reports the snapped
 * position through OnItemSelected, once per change.
 */
using System;

using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class HorizontalPagingLayoutManager : BaseLinearLayoutManager
    {
        private readonly SnapHelper snapHelper;

        public Action<int> OnItemSelected;

        protected readonly RecyclerView recyclerView;

        // for scrolling screen based on current position (using position is better approach, than horizontal scroll position)
        private readonly bool followPosition;

        /// <summary>
        /// Position reported last; -1 means nothing has been reported yet, so the first settle
        /// always reports.
        /// </summary>
        private int CurrentPosition = -1;

        public HorizontalPagingLayoutManager(Context context, RecyclerView recyclerView, bool followPosition = true)
            : base(context, true)
        {
            this.recyclerView = recyclerView;
            this.snapHelper = new PagerSnapHelper();
            this.snapHelper.AttachToRecyclerView(recyclerView);
            this.followPosition = followPosition;
        }

        public void ScrollToItemByIndex(int index)
        {
            this.recyclerView.ScrollToPosition(index);
            // Recording the index means a later settle on the same item does not report it again.
            this.CurrentPosition = index;
        }

        public override void OnScrollStateChanged(int state)
        {
            base.OnScrollStateChanged(state);
            // Only the idle state counts, so positions passed during a drag or fling are not
            // reported.
            if (this.followPosition && state == RecyclerView.ScrollStateIdle)
            {
                var view = this.snapHelper.FindSnapView(this);
                var newPosition = this.GetPosition(view);

                if (this.CurrentPosition != newPosition)
                {
                    this.OnItemSelected?.Invoke(newPosition);
                    this.CurrentPosition = newPosition;
                }
            }
        }
    }
}
