/*
 * A SwitchCompat whose Checked setter, when the switch is turned off, hides the view while the
 * state changes and then puts its old visibility back, so the toggle animation is not seen.
 * Visibility changes made through IsVisible are counted under a lock. The unchecking path compares
 * that count before and after, and restores the saved visibility only if no IsVisible assignment
 * happened in between. Turning the switch on goes straight to the base setter.
 */
using System;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    /// <summary>
    /// Заменяет стандартное поведение Visibility на исключение анимаций.
    /// </summary>
    public class ElbaSwitchCompat : SwitchCompat
    {
        /// <summary>
        /// Counts assignments to IsVisible; only compared for equality, so its absolute value never
        /// matters.
        /// </summary>
        private int visibilityChangingCounter;
        private readonly object visibilityChangingLockObject = new object();

        public ElbaSwitchCompat(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        
        public ElbaSwitchCompat(Context context) : base(context)
        {
        }

        public ElbaSwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ElbaSwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public bool IsVisible
        {
            get => Visibility == Android.Views.ViewStates.Visible;
            set
            {
                // Bumped before the assignment, so an uncheck running at the same time sees that
                // someone set visibility and does not overwrite it with its stale snapshot.
                lock (visibilityChangingLockObject) visibilityChangingCounter++;
                Visibility = value.ToVisible();
            }
        }

        public new bool Checked
        {
            get => base.Checked;
            set
            {
                if (value)
                {
                    base.Checked = true;
                    return;
                }

                int checkCounterBeforeChange;
                Android.Views.ViewStates visibilityBeforeChange;
                lock (visibilityChangingLockObject)
                {
                    checkCounterBeforeChange = visibilityChangingCounter;
                    visibilityBeforeChange = Visibility;
                }

                // Gone during the change keeps the uncheck animation from being drawn.
                Visibility = Android.Views.ViewStates.Gone;
                base.Checked = false;

                lock (visibilityChangingLockObject)
                {
                    // Restores only when the counter is unchanged; e.g. snapshot 3 and counter
                    // still 3 puts the old state back, but 4 keeps the newer IsVisible value.
                    if (checkCounterBeforeChange == visibilityChangingCounter) Visibility = visibilityBeforeChange;
                }
            }
        }
    }
}
