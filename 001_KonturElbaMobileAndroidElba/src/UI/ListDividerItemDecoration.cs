/*
 * Draws a divider drawable under visible RecyclerView rows and reserves the divider's height as
 * top space for every item after adapter position 0. GetItemOffsets supplies that spacing during
 * layout, and OnDraw then paints the dividers using the same drawable's intrinsic height.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    
    public class ListDividerItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly Drawable mDivider;
        private readonly int leftPaddingInDp;
        /// <summary>
        /// Counts attached child views, not adapter items: the last this many visible children get
        /// no divider.
        /// </summary>
        public readonly int skipLastItems;

        public ListDividerItemDecoration(Drawable divider, int leftPaddingInDP = 0, int skipLastItems = 0)
        {
            mDivider = divider;
            leftPaddingInDp = leftPaddingInDP;
            this.skipLastItems = skipLastItems;
        }

        public override void OnDraw(Canvas canvas, RecyclerView parent, RecyclerView.State state)
        {
            drawVerticalDividers(canvas, parent);
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);
            // Position 0 keeps the base offset of zero, so the list starts without a gap. Every
            // later item gets space above it equal to the divider height.
            if (parent.GetChildAdapterPosition(view) == 0)
            {
                return;
            }
            outRect.Top = mDivider.IntrinsicHeight;
        }

        private void drawVerticalDividers(Canvas canvas, RecyclerView parent)
        {
            // The inset adds leftPaddingInDp, converted to pixels, to the parent's own left
            // padding. Example: 10 dp at density 1.5 gives 15 px, so with 8 px parent padding the
            // divider starts at x = 23.
            int left = parent.PaddingLeft + UIHelpersAndroid.ConvertDpToPixels(leftPaddingInDp, parent.Context);
            int right = parent.Width - parent.PaddingRight;
            int childCount = parent.ChildCount;
            // If skipLastItems is at least ChildCount, the count drops to zero or below and no
            // divider is drawn.
            childCount -= skipLastItems;
            for (int i = 0; i < childCount; i++)
            {
                View child = parent.GetChildAt(i);
                var layoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;
                int top = child.Bottom + layoutParams.BottomMargin;
                int bottom = top + mDivider.IntrinsicHeight;
                mDivider.SetBounds(left, top, right, bottom);
                mDivider.Draw(canvas);
            }
        }
        
    }
}
