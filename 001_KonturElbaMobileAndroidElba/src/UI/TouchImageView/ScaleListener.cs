/*
 * Forwards ScaleGestureDetector's begin and scale callbacks to two delegates, so a view can handle
 * pinch zoom in its own methods.
 */
using System;

namespace Kontur.Elba.Mobile.AndroidElba.UI.TouchImageView
{
    public class ScaleListener : Android.Views.ScaleGestureDetector.SimpleOnScaleGestureListener
    {
        private readonly Func<bool> onScaleBeginAction;
        private readonly Func<Android.Views.ScaleGestureDetector, bool> onScaleAction;

        public ScaleListener(Func<bool> onScaleBeginAction, Func<Android.Views.ScaleGestureDetector, bool> onScaleAction)
        {
            this.onScaleBeginAction = onScaleBeginAction;
            this.onScaleAction = onScaleAction;
        }

        public override bool OnScale(Android.Views.ScaleGestureDetector detector)
        {
            return onScaleAction(detector);
        }

        /// <summary>
        /// The begin delegate gets no detector. Returning false makes the detector ignore the rest
        /// of that gesture, so OnScale is then not called.
        /// </summary>
        public override bool OnScaleBegin(Android.Views.ScaleGestureDetector detector)
        {
            return onScaleBeginAction();
        }
    }
}
