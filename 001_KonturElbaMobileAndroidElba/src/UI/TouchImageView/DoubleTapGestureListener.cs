/*
 * Adapts a delegate to a GestureDetector listener that forwards only double taps; the delegate's
 * return value tells the detector whether the event was consumed.
 */
using System;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI.TouchImageView
{
    public class DoubleTapGestureListener : GestureDetector.SimpleOnGestureListener
    {
        private readonly Func<MotionEvent, bool> onDoubleTapCallback;

        public DoubleTapGestureListener(Func<MotionEvent, bool> onDoubleTapCallback)
        {
            this.onDoubleTapCallback = onDoubleTapCallback;
        }

        public override bool OnDoubleTap(MotionEvent e)
        {
            return onDoubleTapCallback(e);
        }
    }
}
