/*
 * Horizontal paging layout manager that measures itself from its items. Each item is measured from
 * the recycler; widths are summed and the tallest height is kept. The resulting height is also set
 * as the RecyclerView's minimum height, so the list takes the height of its tallest page. Errors
 * while measuring one item are swallowed.
 */
using System;

using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class HorizontalDynamicalHeightPagingLayoutManager : HorizontalPagingLayoutManager
    {
        // ReSharper disable once InconsistentNaming
        private readonly int[] mMeasuredDimension = new int[2];

        public HorizontalDynamicalHeightPagingLayoutManager(Context context, RecyclerView recyclerView, bool followPosition = true)
            : base(context, recyclerView, followPosition)
        {
        }

        public override void OnMeasure(RecyclerView.Recycler recycler, RecyclerView.State state, int widthSpec, int heightSpec)
        {
            // Pre-layout passes skip measuring entirely.
            if (state.IsPreLayout)
            {
                return;
            }

            var widthMode = View.MeasureSpec.GetMode(widthSpec);
            var heightMode = View.MeasureSpec.GetMode(heightSpec);

            var widthSize = View.MeasureSpec.GetSize(widthSpec);
            var heightSize = View.MeasureSpec.GetSize(heightSpec);

            var width = 0;
            var height = 0;
            // Every item is measured on each pass, so the cost grows with the item count.
            for (var i = 0; i < this.ItemCount; i++)
            {
                this.measureScrapChild(
                    recycler,
                    i,
                    View.MeasureSpec.MakeMeasureSpec(i, MeasureSpecMode.Unspecified),
                    View.MeasureSpec.MakeMeasureSpec(i, MeasureSpecMode.Unspecified),
                    this.mMeasuredDimension);

                width += this.mMeasuredDimension[0];

                if (this.mMeasuredDimension[1] > height)
                {
                    height = this.mMeasuredDimension[1];
                }
            }

            // AtMost replaces the summed width with the available width, while Exactly and
            // Unspecified keep the sum. For example, items 300 px wide each add up to 900.
            switch (widthMode)
            {
                case MeasureSpecMode.Exactly:
                    break;
                case MeasureSpecMode.AtMost:
                    width = widthSize;
                    break;
                case MeasureSpecMode.Unspecified:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Exactly forces the given height; otherwise the tallest item wins. For example, items
            // 200, 350 and 280 tall give 350.
            switch (heightMode)
            {
                case MeasureSpecMode.Exactly:
                    height = heightSize;
                    break;
                case MeasureSpecMode.AtMost:
                    break;
                case MeasureSpecMode.Unspecified:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            this.SetMeasuredDimension(width, height);
            // Keeps the RecyclerView at least as tall as the measured height.
            this.recyclerView.SetMinimumHeight(height);
        }

        private void measureScrapChild(
            RecyclerView.Recycler recycler,
            int position,
            int widthSpec,
            int heightSpec,
            int[] measuredDimension)
        {
            try
            {
                var view = recycler.GetViewForPosition(position);

                if (view != null)
                {
                    // ReSharper disable once UsePatternMatching
                    var layoutParams = (RecyclerView.LayoutParams)view.LayoutParameters;

                    // Combines the parent spec, this manager's padding and the child's own layout
                    // size into the child's spec.
                    var childWidthSpec = ViewGroup.GetChildMeasureSpec(
                        widthSpec,
                        PaddingLeft + PaddingRight,
                        layoutParams.Width);

                    var childHeightSpec = ViewGroup.GetChildMeasureSpec(
                        heightSpec,
                        PaddingTop + PaddingBottom,
                        layoutParams.Height);

                    view.Measure(childWidthSpec, childHeightSpec);

                    // Margins are included so an item's spacing counts toward the totals.
                    measuredDimension[0] = view.MeasuredWidth
                                           + layoutParams.LeftMargin
                                           + layoutParams.RightMargin;

                    measuredDimension[1] = view.MeasuredHeight
                                           + layoutParams.BottomMargin
                                           + layoutParams.TopMargin;

                    // Returns the measured view to the recycler so it can be reused.
                    recycler.RecycleView(view);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
