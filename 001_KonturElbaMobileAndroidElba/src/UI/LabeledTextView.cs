/*
 * A read-only caption-and-value pair that can also show its value as a clickable link or as a list
 * of inline link spans. Init inflates the layout, applies the XML text and hint, then sets the
 * hide-if-empty flag and LinkMode. In link mode a tap on the value calls OnClickAction. LinkList
 * replaces the value with spans whose taps report the link's text through LinkClicked. While a
 * link list is set, Text no longer writes the value view, and every change to text or links
 * rechecks the hide-if-empty visibility.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.Helpers;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class LabeledTextView : FrameLayout
    {
        private SpecialTextView hintTextView;

        private SpecialTextView valueTextView;
        private decimal? sum;
        /// <summary>
        /// When true, the control is hidden whenever it has neither value text nor links.
        /// </summary>
        private bool hideIfEmpty = false;
        private bool linkMode = false;
        private ClickableString[] linkList;

        public Action<string> LinkClicked { private get; set; }

        private void Init(Context context, IAttributeSet attributSet)
        {
            var inflater = (LayoutInflater)Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.control_labeled_textview, this);

            hintTextView = FindViewById<SpecialTextView>(Resource.Id.hintTextView);
            valueTextView = FindViewById<SpecialTextView>(Resource.Id.valueTextView);

            var styledAttributes = context.ObtainStyledAttributes(attributSet, Resource.Styleable.LabeledTextView);
            var text = styledAttributes.GetString(3);
            if (text != null)
            {
                valueTextView.Text = text;
            }

            var hint = styledAttributes.GetString(1);
            if (hint != null)
            {
                hintTextView.Text = hint;
            }

            // The flag is read after the text is applied, so the visibility check sees the XML
            // text.
            hideIfEmpty = styledAttributes.GetBoolean(0, false);
            CheckHideIfEmpty();
            
            LinkMode = styledAttributes.GetBoolean(2, false);
            
            styledAttributes.Recycle();
        }

        private void CheckHideIfEmpty()
        {
            if (hideIfEmpty)
            {
                Visibility = (valueTextView.Text.IsFilled() || !linkList.IsEmpty()).ToVisible();
            }
        }

        public Action OnClickAction { get; set; }

        /// <summary>
        /// Acts only on a real change, so the click handler is attached at most once. Using a named
        /// method instead of a lambda lets the -= actually detach it.
        /// </summary>
        public bool LinkMode
        {
            get => linkMode;

            set
            {
                if (linkMode != value)
                {
                    if (value)
                    {
                        valueTextView.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Drawable.menuItemColor));

                        valueTextView.Click += OnValueTextView_OnClick;
                    }
                    else
                    {
                        valueTextView.SetTextColor(Resources.GetColor(Resource.Color.negroBasic));

                        valueTextView.Click -= OnValueTextView_OnClick;
                    }

                    linkMode = value;
                }
            }
        }
        
        void OnValueTextView_OnClick(object a, EventArgs __) 
        {
            OnClickAction?.Invoke();
        }
        
        public ClickableString[] LinkList
        {
            get => linkList;
            set
            {
                // Detects a change between null and non-null, or an element-by-element difference.
                // Spans are rebuilt only on a change, but visibility is always rechecked.
                if (value == null ? linkList != null : (linkList == null || !linkList.SequenceEqual(value)))
                {
                    linkList = value;
                    SetLinkList();
                }
                CheckHideIfEmpty();
            }
        }

        private void SetLinkList()
        {
            var builder = new SpannableStringBuilder();
            // A null list builds an empty text, which clears the value view.
            foreach (var link in linkList ?? Array.Empty<ClickableString>())
            {
                if (link.Clickable)
                {
                    var textLink = new TextViewLink() { Color = Context.Resources.GetColor(Resource.Color.act_on_grey_line) };
                    // The foreach variable is fresh on each iteration, so each span reports its
                    // own link's text.
                    textLink.Click += (v) => LinkClicked?.Invoke(link.Text);
                    // ExclusiveExclusive stops text added at either edge from joining the
                    // clickable span.
                    builder.Append(link.Text, textLink, SpanTypes.ExclusiveExclusive);
                }
                else if (link.Text.IsFilled())
                {
                    builder.Append(link.Text);
                }
            }
            valueTextView.TextFormatted = builder;
            // Without a LinkMovementMethod, taps would not reach the clickable spans.
            valueTextView.MovementMethod = new LinkMovementMethod();
        }

        public string Hint
        {
            get => hintTextView.Text;
            set => hintTextView.Text = value;
        }

        public string Text
        {
            get => valueTextView.Text;
            set
            {
                // Once a link list has been set, plain text is ignored so the links stay on
                // screen. Visibility is still rechecked.
                if (LinkList == null)
                {
                    valueTextView.Text = value;
                }
                CheckHideIfEmpty();
            }
        }

        public string CurrencySymbol { get; set; }

        public decimal? Sum
        {
            get => sum;
            set
            {
                sum = value;
                // The value text is a comma, the formatted amount, a space and CurrencySymbol. A
                // null symbol adds nothing after that space.
                valueTextView.Text = "," + value.FormatOnlyCopecks() + " " + CurrencySymbol;
            }
        }


        public LabeledTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public LabeledTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public LabeledTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context, attrs);
        }

        public LabeledTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(context, attrs);
        }
    }
}
