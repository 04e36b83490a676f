/*
 * MoneyTextView variant that runs the base init and then sets the Roboto Medium typeface through
 * FontHelpers. Constructors with attributes run init. The JNI constructor does not, and there is
 * no constructor taking only a context.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class MoneyTextViewBold : MoneyTextView
    {
        public MoneyTextViewBold(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public MoneyTextViewBold(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.init(context, attrs);
        }

        public MoneyTextViewBold(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.init(context, attrs);
        }

        public MoneyTextViewBold(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.init(context, attrs);
        }

        private void init(Context context, IAttributeSet attributSet = null)
        {
            // The base init runs first so the font set below is applied last.
            base.init(context, attributSet);

            FontHelpers.SetRobotoMedium(this);
        }
    }
}
