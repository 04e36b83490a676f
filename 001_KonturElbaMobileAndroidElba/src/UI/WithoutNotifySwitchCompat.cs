/*
 * A switch whose WithoutNotifyChecked setter changes the checked state without firing the
 * checked-change listener. It remembers the last listener passed to SetOnCheckedChangeListener,
 * detaches it around the assignment and then reattaches it, so data-driven updates look different
 * from user taps.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.App;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class WithoutNotifySwitchCompat : SwitchCompat
    {
        private CompoundButton.IOnCheckedChangeListener onCheckedChangeListener;
        
        public WithoutNotifySwitchCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public WithoutNotifySwitchCompat(Context context) : base(context)
        {
        }

        public WithoutNotifySwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WithoutNotifySwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
        }

        public override void SetOnCheckedChangeListener(CompoundButton.IOnCheckedChangeListener listener)
        {
            // Remembered so the setter below can restore it after a silent change.
            onCheckedChangeListener = listener;
            base.SetOnCheckedChangeListener(listener);
        }

        public bool WithoutNotifyChecked
        {
            get { return Checked; }
            set
            {
                CompoundButton.IOnCheckedChangeListener save = onCheckedChangeListener;
                // Detaching before Checked is assigned is what suppresses the callback;
                // reattaching afterwards restores notifications for later user taps.
                base.SetOnCheckedChangeListener(null);
                Checked = value;
                base.SetOnCheckedChangeListener(save);
            }
        }
    }
}
