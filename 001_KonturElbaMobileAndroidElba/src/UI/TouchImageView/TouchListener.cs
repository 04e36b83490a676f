/*
 * Wraps a delegate as a Java-callable View.IOnTouchListener; the delegate's result tells Android
 * whether the touch was consumed.
 */
using System;
using Android.Runtime;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI.TouchImageView
{
    public class TouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        private readonly Func<View, MotionEvent, bool> onTouch;

        public TouchListener(Func<View, MotionEvent, bool> onTouch)
        {
            this.onTouch = onTouch;
        }
        public bool OnTouch(View v, MotionEvent motionEvent)
        {
            return onTouch(v, motionEvent);
        }
    }
}
