/*
 * Custom view that draws a curved line from its top middle toward a floating action button, ending
 * in a filled triangular arrowhead. SetFab supplies the button plus extra views whose visible
 * heights and margins shift the target point up. Every layout change of the button invalidates
 * this view, so the arrow follows the button. Nothing is drawn without a button or when the view
 * is under 200 px tall. Size changes report through NeedShowArrow whether the height is above that
 * limit.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class ArrowToFab : View
    {
        /// <summary>
        /// Stroke paint for the curve; it and arrowPaint are rebuilt by reInit whenever the color
        /// changes.
        /// </summary>
        private Paint arcPaint;
        private int width;
        private FloatingActionButton floatingActionButton;
        private Color lineColor;
        private Paint arrowPaint;
        /// <summary>
        /// Arrowhead width and height in pixels, read once from dimension resources in init.
        /// </summary>
        private int fab_arrow_width;
        private int fab_arrow_height;
        /// <summary>
        /// Views whose visible height plus vertical margins is subtracted from the target y.
        /// </summary>
        private View[] additionalParentViews;

        /// <summary>
        /// Added to the computed target y as a manual vertical adjustment.
        /// </summary>
        public int AdditionalVerticalPadding { get; set; } 

        public void ChangeColor(Color color)
        {
            this.lineColor = color;
            this.reInit();
        }

        private void init()
        {
            // Sets the default line color; reInit must follow so the paints pick it up.
            this.lineColor = Color.ParseColor("#CCCCCC");
            this.reInit();
            this.fab_arrow_width = this.Resources.GetDimensionPixelSize(Resource.Dimension.UnifiedArrowToFab_arrowWidth);
            this.fab_arrow_height = this.Resources.GetDimensionPixelSize(Resource.Dimension.UnifiedArrowToFab_arrowHeight);
        }

        /// <summary>
        /// Creates new paints instead of changing the old ones. ChangeColor does not invalidate the
        /// view, so the new color appears on the next draw.
        /// </summary>
        private void reInit()
        {
            this.arcPaint = new Paint
            {
                AntiAlias = true,
                StrokeWidth = 2,
                StrokeJoin = Paint.Join.Round,
                StrokeCap = Paint.Cap.Round,
                Color = this.lineColor,
            };

            this.arcPaint.SetStyle(Paint.Style.Stroke);

            this.arrowPaint = new Paint
            {
                AntiAlias = true,
                Color = this.lineColor,
            };

            this.arrowPaint.SetStyle(Paint.Style.Fill);
        }

        #region draw functions

        /// <summary>
        /// Height in pixels below which OnDraw draws nothing.
        /// </summary>
        private const int minimalHeight = 200;

        private int height;

        /// <summary>
        /// Receives true when the view's height is above minimalHeight; it is called only when the
        /// height changed and is positive.
        /// </summary>
        public Action<bool> NeedShowArrow;

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            // The previous height is captured before the update so the callback fires only on a
            // real change. For example, 150 to 300 invokes it with true, while 300 to 300 does not
            // invoke it.
            var oldHeight = this.height;
            base.OnSizeChanged(w, h, oldw, oldh);
            this.width = w;
            this.height = h;
            if (h > 0 && oldHeight != this.height)
            {
                NeedShowArrow?.Invoke(h > minimalHeight);
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (this.floatingActionButton == null)
            {
                return;
            }

            if (this.height < minimalHeight)
            {
                return;
            }

            var additionalVerticalOffset = 0;
            // A view counts only while visible, and its margins are added to its height. For
            // example, a visible view 100 px tall with top and bottom margins of 8 adds 116; a
            // hidden view adds nothing.
            if (this.additionalParentViews != null)
            {
                foreach (var additionalParentView in additionalParentViews)
                {
                    int additionalVerticalMargins = 0;
                    if (additionalParentView?.LayoutParameters is ViewGroup.MarginLayoutParams marginParameters)
                    {
                        additionalVerticalMargins += marginParameters.TopMargin + marginParameters.BottomMargin;
                    }

                    if (additionalParentView?.Visibility == ViewStates.Visible)
                    {
                        additionalVerticalOffset += additionalParentView.Height + additionalVerticalMargins;
                    }
                }
            }

            // The button's y relative to this view, minus half its height, the extra offset, plus
            // padding. For example, button y 900, this y 100, button height 56, offset 116 and
            // padding 0 give 900 - 100 - 28 - 116 = 656.
            var yFabCenter = this.floatingActionButton.GetY()
                             - this.GetY()
                             - this.floatingActionButton.Height / 2.0f
                             - additionalVerticalOffset
                             + this.AdditionalVerticalPadding;

            // The arc ends left of the button by the button's height plus a fixed 72 px. For
            // example, width 1080 and button height 56 give 952.
            var xFabRight = this.width - this.floatingActionButton.Height - 32 - 40;

            this.drawArc(xFabRight, yFabCenter, canvas);
            this.drawArrow(xFabRight, yFabCenter, canvas);
        }

        /// <summary>
        /// The tip sits half an arrow width right of the curve's end, and the base is one arrow
        /// width further left. It spans the arrow height, centered on yEnd; the half width uses
        /// integer division.
        /// </summary>
        private void drawArrow(int xEnd, float yEnd, Canvas canvas)
        {
            var arcCenterX = xEnd + this.fab_arrow_width / 2;
            var path = new Path();
            path.MoveTo(arcCenterX, yEnd);
            path.LineTo(arcCenterX - this.fab_arrow_width, yEnd - this.fab_arrow_height / 2.0f);
            path.LineTo(arcCenterX - this.fab_arrow_width, yEnd + this.fab_arrow_height / 2.0f);
            path.LineTo(arcCenterX, yEnd);
            path.Close();
            canvas.DrawPath(path, this.arrowPaint);
        }

        /// <summary>
        /// Cubic curve from (width/2, 20) with both control points at the end's height, the second
        /// 30 px right of the first. The line therefore drops steeply and then bends toward the end
        /// point.
        /// </summary>
        private void drawArc(int xEnd, float yEnd, Canvas canvas)
        {
            var middleWidth = this.width / 2;

            var firstControlX = middleWidth;
            var firstControlY = yEnd;

            var secondControlX = firstControlX + 30;
            var secondControlY = yEnd;

            var path = new Path();
            path.MoveTo(middleWidth, 20);
            path.CubicTo(firstControlX, firstControlY, secondControlX, secondControlY, xEnd, yEnd);

            canvas.DrawPath(path, this.arcPaint);
        }

        #endregion

        public ArrowToFab(Context context)
            : base(context)
        {
            this.init();
        }

        public ArrowToFab(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.init();
        }

        public ArrowToFab(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.init();
        }

        public ArrowToFab(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.init();
        }

        public void SetFab(FloatingActionButton fab, params Android.Views.View[] additionalParentViews)
        {
            this.floatingActionButton = fab;
            // Each call registers a new listener on the button that redraws this view after every
            // button layout change.
            this.floatingActionButton.AddOnLayoutChangeListener(new OnLayoutChangeListener(this.Invalidate));
            this.additionalParentViews = additionalParentViews;
        }

        /// <summary>
        /// Turns Android layout-change callbacks into a plain Action; it derives from
        /// Java.Lang.Object so it can implement the Java listener interface.
        /// </summary>
        private class OnLayoutChangeListener : Java.Lang.Object, View.IOnLayoutChangeListener
        {
            private readonly Action action;

            public OnLayoutChangeListener(Action action)
            {
                this.action = action;
            }

            public void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                this.action();
            }
        }
    }
}
