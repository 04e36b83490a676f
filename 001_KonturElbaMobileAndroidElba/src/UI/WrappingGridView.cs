/*
 * A GridView that measures itself at the full height of its rows rather than the height the parent
 * offers, so it shows every row instead of scrolling internally.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class WrappingGridView : GridView
    {
        public WrappingGridView(Context context) : base(context)
        {
        }

        public WrappingGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WrappingGridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        public WrappingGridView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
        }

        protected WrappingGridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The width spec passes through unchanged, while the height is capped only by a very
            // large AT_MOST limit, so GridView measures all its rows.
            int expandSpec = View.MeasureSpec.MakeMeasureSpec(0x00ffffff, MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, expandSpec);

            // The measured height is also written into the layout params, which must already be
            // set when the view is measured.
            LayoutParameters.Height = MeasuredHeight;
        }
    }
}
