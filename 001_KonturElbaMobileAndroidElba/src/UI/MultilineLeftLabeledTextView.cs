/*
 * Compound view that shows a label next to a vertical list of text lines. init inflates the layout
 * into this frame, finds the label and the list container, and reads the hint attribute from the
 * raw attribute set. Setting Texts rebuilds the list with one colored TextView per string. Tapping
 * a line passes its string to OnClickByText.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Android.App;
using Android.Support.V4.Content;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class MultilineLeftLabeledTextView : FrameLayout
    {
        private TextView labelTextView;
        private LinearLayout valueLinearLayout;
        private ColorStateList textColor;

        public MultilineLeftLabeledTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
            init(null);
        }

        public MultilineLeftLabeledTextView(Context context) : base(context)
        {
            init(null);
        }

        public MultilineLeftLabeledTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(attrs);
        }

        public MultilineLeftLabeledTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
            attrs, defStyleAttr)
        {
            init(attrs);
        }

        public MultilineLeftLabeledTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
            init(attrs);
        }

        private void init(IAttributeSet attributSet)
        {
            var view = (LayoutInflater) Application.Context.GetSystemService(Context.LayoutInflaterService);
            // Passing this as the root attaches the inflated views to this frame, so the
            // FindViewById calls below can find them.
            view.Inflate(Resource.Layout.MultilineLeftLabeledTextView, this);

            labelTextView = FindViewById<TextView>(Resource.Id.labelTextView);
            valueLinearLayout = FindViewById<LinearLayout>(Resource.Id.valueLinearLayout);
            // Every line that Texts adds shares this color state list.
            textColor = ContextCompat.GetColorStateList(Context, Resource.Color.main);

            if (attributSet != null)
            {
                for (int i = 0; i < attributSet.AttributeCount; i++)
                {
                    // Only the "hint" attribute is read, matched by its unqualified name.
                    if (attributSet.GetAttributeName(i) == "hint")
                    {
                        // A value of 0 means the attribute is not a resource reference:
                        // hint="@string/..." resolves to the string resource, while a literal hint
                        // such as hint="Name" is used verbatim.
                        var hintResId = attributSet.GetAttributeResourceValue(i, 0);
                        labelTextView.Text = hintResId != 0 ? Context.GetString(hintResId) : attributSet.GetAttributeValue(i);
                    }
                }
            }
        }

        public Action<string> OnClickByText { get; set; }

        public string Hint
        {
            get => labelTextView.Text;
            set => labelTextView.Text = value;
        }

        private string[] texts = new string[0];

        public string[] Texts
        {
            get => texts;
            set
            {
                // Assigning an equal sequence keeps the existing views; value must not be null,
                // since SequenceEqual throws on null.
                if (texts.SequenceEqual(value))
                    return;

                texts = value;

                // Old lines are removed before the new ones are added, so the container mirrors
                // only the current array.
                valueLinearLayout.RemoveAllViews();

                foreach (var item in value)
                {
                    var textView = new TextView(Context)
                    {
                        Text = item
                    };
                    textView.SetTextColor(textColor);
                    // Each handler captures its own string, so a tap reports that line's text
                    // rather than a position.
                    textView.Click += (_, __) => { ClickedByText(item); };

                    valueLinearLayout.AddView(textView);
                }
            }
        }

        private void ClickedByText(string text)
        {
            // Taps are ignored while OnClickByText is unset.
            OnClickByText?.Invoke(text);
        }
    }
}
