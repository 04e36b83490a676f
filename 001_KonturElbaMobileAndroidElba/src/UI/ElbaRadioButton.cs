/*
 * RadioButton whose toggle on touch can be approved or refused asynchronously. On a touch-down
 * while enabled, OnClick receives the current checked state. With no subscriber the button toggles
 * at once. Otherwise it toggles on the main thread only if the returned task yields true.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class ElbaRadioButton : RadioButton
    {
        /// <summary>
        /// Bound to the main looper so the continuation, which may run on another thread, toggles
        /// on the UI thread.
        /// </summary>
        private Handler handler;

        public ElbaRadioButton(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.Init();
        }

        private void Init()
        {
            this.handler = new Handler(Looper.MainLooper);
        }

        public ElbaRadioButton(Context context)
            : base(context)
        {
            this.Init();
        }

        public ElbaRadioButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.Init();
        }

        public ElbaRadioButton(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.Init();
        }

        public ElbaRadioButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.Init();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (this.Enabled && e.Action == MotionEventActions.Down)
            {
                // With several subscribers, the multicast invoke returns the last subscriber's
                // task.
                var func = this.OnClick?.Invoke(this.Checked);
                if (func == null)
                {
                    this.Toggle();
                }
                else
                {
                    func.ContinueWith(
                        task =>
                        {
                            // A false result leaves the checked state unchanged.
                            if (task.Result)
                            {
                                this.handler.Post(this.Toggle);
                            }
                        });
                }
            }

            // Returning false without calling the base skips the built-in touch handling, so the
            // only toggles are the ones above.
            return false;
        }

        public event Func<bool, System.Threading.Tasks.Task<bool>> OnClick;
    }
}
