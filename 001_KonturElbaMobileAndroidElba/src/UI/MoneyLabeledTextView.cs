/*
 * A FrameLayout that inflates a layout holding a hint label and a MoneyTextView, and exposes their
 * text, currency and sum as properties. The constructors that receive XML attributes call init.
 * init reads the MoneyLabeledTextView styleable for the initial value text, the hint, the value
 * text size in pixels and whether kopecks are shown, then has the value view recalculate its text.
 * The JNI-handle constructor skips init, so the child view fields stay null there. CurrencySymbol
 * and OnClickAction are plain stored properties that nothing in this class reads.
 */
using System;
using System.Text;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    // это подкласс FrameLayout и содержит два элемента, один TextView и другой - наш MoneyText
    public class MoneyLabeledTextView : FrameLayout
    {
        private SpecialTextView hintTextView;
        private MoneyTextView valueTextView;

        private void init(Context context, IAttributeSet attributSet)
        {
            // The layout is inflated with this view as root, so both child views become its
            // children before the FindViewById calls.
            var inflater = (LayoutInflater) Android.App.Application.Context.GetSystemService("layout_inflater");
            inflater.Inflate(Resource.Layout.money_labeled_text_view, this);
            hintTextView = FindViewById<SpecialTextView>(Resource.Id.hint_text);
            valueTextView = FindViewById<MoneyTextView>(Resource.Id.value_text);

            // The typed array must be recycled once reading is done, which happens at the end of
            // this method.
            TypedArray arr = context.ObtainStyledAttributes(attributSet, Resource.Styleable.MoneyLabeledTextView);

            string valueInitTag = arr.GetString(Resource.Styleable.MoneyLabeledTextView_valueTextValue);
            string hintInitTag = arr.GetString(Resource.Styleable.MoneyLabeledTextView_hintTextHint);
            // The fallback 16 is already in pixels, not dp, since it is returned as is when the
            // attribute is absent.
            var valueTextSize = arr.GetDimensionPixelSize(Resource.Styleable.MoneyLabeledTextView_valueTextSize, 16);
            var isWithCopecks = arr.GetBoolean(Resource.Styleable.MoneyLabeledTextView_isWithCopecks, true);

            // A null value means the attribute was not set, and the text from the layout is kept.
            if (valueInitTag != null)
                valueTextView.Text = valueInitTag;
            if (hintInitTag != null)
                hintTextView.Text = hintInitTag;

            // Px is used because GetDimensionPixelSize has already converted the attribute to
            // pixels.
            valueTextView.SetTextSize(ComplexUnitType.Px, valueTextSize);
            valueTextView.WithCopecks = isWithCopecks;
            // Runs after Text and WithCopecks are set, so the displayed text reflects both.
            valueTextView.RecalcText();

            // No reads from arr may follow this call.
            arr.Recycle();
        }

        public string Currency
        {
            get => valueTextView.Currency;
            set => valueTextView.Currency = value;
        }

        public Action OnClickAction { get; set; }
        
        public string Hint { get => hintTextView.Text; set => hintTextView.Text = value; }

        public string CurrencySymbol { get; set; }

        public decimal? Sum { get => valueTextView.Sum; set => valueTextView.Sum = value; }
        
        public MoneyLabeledTextView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public MoneyLabeledTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context, attrs);
        }

        public MoneyLabeledTextView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            init(context, attrs);
        }

        public MoneyLabeledTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            init(context, attrs);
        }
    }
}
