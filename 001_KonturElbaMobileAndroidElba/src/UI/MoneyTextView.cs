/*
 * Custom text view that renders a decimal sum as formatted money text, optionally with kopecks, a
 * currency sign, a leading label and a custom color. Layout attributes are read once in init.
 * After that, setting Sum, Currency or TurnOffCopecsColor re-renders through RecalcText, while
 * MoneyText and SetTextColor re-render whatever string the view already shows.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class MoneyTextView : SpecialTextView
    {
        private string leftText { get; set; }
        private Color textColor { get; set; }
        private decimal sum;
        private bool turnOffCopecsColor = false;

        /// <summary>
        /// Changing this or WithCurrency does not re-render; WithCurrency is read only in init, to
        /// pick the currency sign.
        /// </summary>
        public bool WithCopecks { get; set; }

        public bool WithCurrency { get; set; }

        private string currency { get; set; }

        public bool TurnOffCopecsColor
        {
            get => turnOffCopecsColor;
            set
            {
                turnOffCopecsColor = value;
                RecalcText();
            }
        }

        public string Currency
        {
            get => currency;
            set
            {
                currency = value;
                RecalcText();
            }
        }

        public decimal? Sum
        {
            get => sum;
            set
            {
                // A null sum is stored as 0, so the getter never returns null and the view shows a
                // zero amount.
                sum = value ?? 0;
                RecalcText();
            }
        }

        public string MoneyText
        {
            get => Text;
            set
            {
                Text = value;
                TextFormatted = TextViewHelpers.GetRubAndCopecksText(Text, "\n", textColor, turnOffCopecsColor);
            }
        }

        public MoneyTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public MoneyTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context, attrs);
        }

        public MoneyTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            init(context, attrs);
        }

        public MoneyTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
            init(context, attrs);
        }

        protected void init(Context context, IAttributeSet attributSet)
        {
            var attributes = context.ObtainStyledAttributes(attributSet, Resource.Styleable.MoneyTextView);

            WithCopecks = attributes.GetBoolean(Resource.Styleable.MoneyTextView_withCopecks, true);
            WithCurrency = attributes.GetBoolean(Resource.Styleable.MoneyTextView_withCurrency, true);
            leftText = attributes.GetString(Resource.Styleable.MoneyTextView_leftText).EmptyIfNull();

            var color = attributes.GetString(Resource.Styleable.MoneyTextView_textColor).EmptyIfNull();
            // An empty or missing color attribute falls back to the app text color; any other
            // value must be a color string that ParseColor accepts, or ParseColor throws.
            textColor = color.IsNotFilled()
                ? AndroidColors.TextColor
                : Color.ParseColor(color);

            // The TypedArray is recycled only after every attribute has been read from it.
            attributes.Recycle();

            Currency = WithCurrency ? MoneyHelpers.GetRubCurrencySumbol() : "";

            RecalcText();
        }

        public void RecalcText()
        {
            TextFormatted = TextViewHelpers.GetRubAndCopecksText(sum, WithCopecks, Currency,
                leftText, textColor, turnOffCopecsColor);
        }

        /// <summary>
        /// Does not call the base method: the color is applied only through the formatted spans,
        /// which are built from the current Text with false for the kopecks-color flag, whatever
        /// TurnOffCopecsColor holds.
        /// </summary>
        public override void SetTextColor(Color color)
        {
            textColor = color;
            TextFormatted =
                TextViewHelpers.GetRubAndCopecksText(Text, "\n", textColor, false);
        }
    }
}
