/*
 * A label-and-value row with the label on the left, inflated from a layout holding two TextViews.
 * Instead of a styleable, init scans the raw attribute set for attributes named text, hint and
 * linkMode, matching on name alone. With linkMode set, the value is shown in a link color, and
 * taps call whichever OnClickAction is assigned at the time of the tap. Every constructor runs
 * init, with no attributes when none are given.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class LeftLabeledTextView : FrameLayout
    {
        private TextView labelTextView;

        private TextView valueTextView;
        private decimal? sum;

        private void init(IAttributeSet attributSet)
        {
            var inflater = (LayoutInflater)Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.control_left_labeled_textview, this);

            labelTextView = FindViewById<TextView>(Resource.Id.labelTextView);
            valueTextView = FindViewById<TextView>(Resource.Id.valueTextView);
            if (attributSet != null)
            {
                for (var i = 0; i < attributSet.AttributeCount; i++)
                {
                    // Matches by local name only, so an attribute called text from any namespace
                    // is used. A resource reference is resolved to its string, and any other value
                    // is taken as a literal.
                    if (attributSet.GetAttributeName(i) == "text")
                    {
                        var textResId = attributSet.GetAttributeResourceValue(i, 0);
                        valueTextView.Text = textResId != 0 ? Context.GetString(textResId) : attributSet.GetAttributeValue(i);
                    }
                    if (attributSet.GetAttributeName(i) == "hint")
                    {
                        var hintResId = attributSet.GetAttributeResourceValue(i, 0);
                        labelTextView.Text = hintResId != 0 ? Context.GetString(hintResId) : attributSet.GetAttributeValue(i);
                    }
                    // Only a true value enables link behavior, and it is applied once during
                    // construction.
                    if (attributSet.GetAttributeName(i) == "linkMode" && attributSet.GetAttributeBooleanValue(i, false))
                    {
                        valueTextView.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Drawable.menuItemColor));

                        // OnClickAction is read at tap time, so it can be assigned after
                        // inflation.
                        valueTextView.Click += (_, __)  => {
                            OnClickAction?.Invoke();
                        };
                    }
                }
            }
        }

        public Action OnClickAction { get; set; }

        public string Hint
        {
            get => labelTextView.Text;
            set => labelTextView.Text = value;
        }

        public string Text
        {
            get => valueTextView.Text;
            set => valueTextView.Text = value;
        }

        public string CurrencySymbol { get; set; }

        public decimal? Sum
        {
            get => sum;
            set
            {
                sum = value;
                // The value text is a comma, the formatted amount, a space and CurrencySymbol. The
                // raw amount stays in the sum field for the getter.
                valueTextView.Text = "," + value.FormatOnlyCopecks() + " " + CurrencySymbol;
            }
        }



        public LeftLabeledTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // The JNI constructor also inflates and caches the child views, with no attributes.
            init(null);
        }

        public LeftLabeledTextView(Context context) : base(context)
        {
            init(null);
        }

        public LeftLabeledTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(attrs);
        }

        public LeftLabeledTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init(attrs);
        }

        public LeftLabeledTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            init(attrs);
        }
    }
}
