/*
 * A FrameLayout that measures itself as a square whose side follows the width.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class SquareFrameLayout : FrameLayout
    {
	    public SquareFrameLayout(IntPtr javaReference, JniHandleOwnership transfer)
		    : base(javaReference, transfer)
	    {
	    }

	    public SquareFrameLayout(Context context)
		    : base(context)
	    {
	    }

	    public SquareFrameLayout(Context context, IAttributeSet attrs)
		    : base(context, attrs)
	    {
	    }

	    public SquareFrameLayout(Context context, IAttributeSet attrs, int defStyleAttr)
		    : base(context, attrs, defStyleAttr)
	    {
	    }

	    public SquareFrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
		    : base(context, attrs, defStyleAttr, defStyleRes)
	    {
	    }

	    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The width spec is passed as the height spec too, so the height is measured like the
            // width; for example, an exact width of 300 gives 300 by 300.
            base.OnMeasure(widthMeasureSpec, widthMeasureSpec);
        }
    }
}
