/*
 * A ViewPager whose drag paging can be switched off. While ScrollEnabled is false, both touch
 * interception and touch handling return false without reaching the base pager.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Support.V4.View;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public class ElbaViewPager : ViewPager
	{
        public bool ScrollEnabled { get; set; } = true;

        public ElbaViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

		public ElbaViewPager(Context context) : base(context)
		{
		}

		public ElbaViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Short-circuit evaluation: with scrolling off, the base method is never called, so
            // the pager builds no drag state from these events.
            return ScrollEnabled && base.OnInterceptTouchEvent(ev);
        } 

        public override bool OnTouchEvent(MotionEvent e)
        {
            return ScrollEnabled && base.OnTouchEvent(e);
        }
	}
}
