/*
 * Runs the given action on a confirmed single tap, one the detector has ruled out as part of a
 * double tap, then returns the base result.
 */
using System;
using Android.Runtime;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class OnClickGesture : GestureDetector.SimpleOnGestureListener
    {
        private readonly Action action;

        public OnClickGesture(Action action)
        {
            this.action = action;
        }

        public override bool OnSingleTapConfirmed(MotionEvent e)
        {
            action();
            return base.OnSingleTapConfirmed(e);
        }
    }
}
