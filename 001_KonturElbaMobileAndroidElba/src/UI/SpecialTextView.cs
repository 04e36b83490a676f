/*
 * Extends TextView with Roboto as the default font and a few conveniences: bold toggling, a
 * visibility flag, a single-line flag that remembers its value, HTML text with optional tappable
 * links, and an error mode. ErrorMode turns the text red and restores the previous colour when it
 * is switched off.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class SpecialTextView : TextView
    {
        private bool inErrorMode;
        private int oldTextColor;
        private bool isSingleLine;

        public SpecialTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public SpecialTextView(Context context) : base(context)
        {
            Init();
        }

        public SpecialTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public SpecialTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public SpecialTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public bool FontBold
        {
            get => Typeface?.IsBold ?? false;
            // Uses the sans-serif typeface, which replaces the Roboto font set in Init.
            set => SetTypeface(Typeface.SansSerif, value ? TypefaceStyle.Bold : TypefaceStyle.Normal);
        }

        private void Init()
        {
            FontHelpers.SetRobotoRegular(this);
            // Goes through the property below, so isSingleLine agrees with the view from the
            // start.
            SingleLine = false;
        }

        public bool IsVisible
        {
            get{ return Visibility == ViewStates.Visible; }
            set{ Visibility = value.ToVisible(); }
        }

        /// <summary>
        /// The getter reports the last value set here; SetSingleLine calls made elsewhere are not
        /// reflected.
        /// </summary>
        public bool SingleLine
        {
            get
            {
                return isSingleLine;
            }
            set
            {
                isSingleLine = value;
                SetSingleLine(value);
            }
        }

        public string Html
        {
            // ToString on the formatted text returns plain characters, so the markup is not read
            // back.
            get => TextFormatted.ToString();
            set => TextFormatted = value.FromHtml();
		}

        public bool ErrorMode
        {
            get => inErrorMode;
            set
            {
                // The colour is saved only when entering from normal mode. For example, setting
                // true twice keeps the original colour, not red, and setting false then restores
                // it.
                if(inErrorMode == false)
                    oldTextColor = CurrentTextColor;
                inErrorMode = value;
                SetTextColor(inErrorMode == false
                    ? new Color(oldTextColor)
                    : new Color(255, 0, 0));
            }
        }

        public void SetHtmlWithLinks(string html)
        {
            Clickable = true;
            // LinkMovementMethod makes link spans respond to taps; the HTML is assigned after this
            // setup.
            MovementMethod = LinkMovementMethod.Instance;
            Html = html;
        }
    }
}
