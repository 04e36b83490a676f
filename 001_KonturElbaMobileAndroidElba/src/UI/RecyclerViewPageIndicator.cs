/*
 * Draws a row of page dots over a RecyclerView, one per adapter item, centred horizontally near
 * the bottom. A highlight dot slides between them as the first visible item scrolls off to the
 * left. GetItemOffsets reserves room under each item for the dots. OnDrawOver computes the row's
 * geometry, draws the inactive dots, then draws the highlight for the first visible position.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views.Animations;
using System;
using System.Runtime.CompilerServices;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class RecyclerViewPageIndicator : RecyclerView.ItemDecoration
    {
        private readonly AccelerateDecelerateInterpolator interpolator;
        private readonly Paint paint;
        /// <summary>
        /// Dot diameter and the gap between dots, converted from dp to pixels. Their sum is the
        /// distance between neighbouring dot centres.
        /// </summary>
        private readonly int size = UIHelpersAndroid.ConvertDpToPixels(8);
        private readonly int spacing = UIHelpersAndroid.ConvertDpToPixels(10);

        public RecyclerViewPageIndicator()
        {
            interpolator = new AccelerateDecelerateInterpolator();

            paint = new Paint()
            {
                AntiAlias = true,
                StrokeCap = Paint.Cap.Round,
                StrokeWidth = UIHelpersAndroid.ConvertDpToPixels(2)
            };
            paint.SetStyle(Paint.Style.Fill);
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDrawOver(c, parent, state);

            var itemCount = parent.GetAdapter()?.ItemCount ?? 0;

            var totalLength = size * itemCount;
            var paddingBetweenItems = Math.Max(0, itemCount - 1) * spacing;
            var indicatorTotalWidth = totalLength + paddingBetweenItems;
            // Gives the first dot's centre (its left edge plus the radius). For example, width
            // 1000, 3 items, size 8 and spacing 10: the total is 44, so (1000 - 44 + 8) / 2 = 482,
            // and the centres fall at 482, 500 and 518.
            var indicatorStartX = (parent.Width - indicatorTotalWidth + size) / 2f;

            // Dot centres sit two diameters above the bottom edge, inside the three-diameter band
            // reserved by GetItemOffsets.
            var indicatorPosY = parent.Height - (size * 2);

            DrawInactiveIndicators(c, indicatorStartX, indicatorPosY, itemCount);

            // The cast needs the RecyclerView to use a LinearLayoutManager.
            var layoutManager = (LinearLayoutManager) parent.GetLayoutManager();

            var activePosition = layoutManager.FindFirstVisibleItemPosition();
            // With no visible item, only the inactive dots are drawn.
            if (activePosition == RecyclerView.NoPosition)
            {
                return;
            }

            var activeChild = layoutManager.FindViewByPosition(activePosition);
            // The fraction of the item scrolled off to the left, eased by the interpolator. For
            // example, Left -540 on a 1080-wide item gives 0.5, which the accelerate-decelerate
            // curve keeps at 0.5.
            var progress = interpolator.GetInterpolation(activeChild.Left * -1 / (float) activeChild.Width);
            
            DrawHighlights(c, indicatorStartX, indicatorPosY, activePosition, progress);
        }

        private void DrawInactiveIndicators(Canvas c, float indicatorStartX, float indicatorPosY, int itemCount)
        {
            paint.Color = Color.ParseColor("#D2E7F6");

            // The distance between neighbouring dot centres.
            var itemWidth = size + spacing;

            var start = indicatorStartX;
            for (var i = 0; i < itemCount; i++)
            {
                c.DrawCircle(start, indicatorPosY, size / 2f, paint);
                start += itemWidth;
            }
        }

        private void DrawHighlights(Canvas c, float indicatorStartX, float indicatorPosY, int position, float progress)
        {
            paint.Color = Color.ParseColor("#366AF3");

            var itemWidth = size + spacing;

            // At progress 0 the highlight sits exactly on the dot of the first visible position.
            if (progress == 0f)
            {
                var highlightStart = indicatorStartX + (itemWidth * position);
                c.DrawCircle(highlightStart, indicatorPosY, size / 2f, paint);

                return;
            }

            var highlightStart2 = indicatorStartX + (itemWidth * position);
            // Equals progress times the centre step. For example, progress 0.5 with size 8 and
            // spacing 10 moves the highlight 9 px toward the next dot.
            var partialLength = size * progress + spacing * progress;

            c.DrawCircle(highlightStart2 + partialLength, indicatorPosY, size / 2f, paint);
        }

        public override void GetItemOffsets(Rect outRect, Android.Views.View view, RecyclerView parent, RecyclerView.State state)
        { 
            base.GetItemOffsets(outRect, view, parent, state);
            // Reserves three diameters below each item, leaving space for the dots drawn two
            // diameters above the bottom.
            outRect.Bottom = size * 3;
        }
    }
}
