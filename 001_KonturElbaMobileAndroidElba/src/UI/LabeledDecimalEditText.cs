/*
 * A floating-label decimal input: a DecimalEditText wrapped in the SpecialTextInputLayout label
 * container. FracDigits, TrimZeros, Sum and MaxSum pass straight through to the inner editor, and
 * the events are re-exposed as parameterless actions. Setting Sum programmatically suppresses the
 * label animation and resets validation to success. SetValidationResult turns a validation result
 * into the layout's error state unless DefaultValidationMode is turned off.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class LabeledDecimalEditText : SpecialTextInputLayout
    {
        private DecimalEditText decimalEditText;
        
        private Color inputTextColor;

        public int FracDigits
        {
            get => decimalEditText.FracDigits;
            set => decimalEditText.FracDigits = value;
        }

        public bool TrimZeros
        {
            get => decimalEditText.TrimZeros;
            set => decimalEditText.TrimZeros = value;
        }
        
        /// <summary>
        /// When false, SetValidationResult still forwards to the base class but leaves Error for
        /// the caller to manage.
        /// </summary>
        public bool DefaultValidationMode = true;
        
        public LabeledDecimalEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public LabeledDecimalEditText(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
            init(context, attrs);
        }

        public LabeledDecimalEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context, attrs);
        }

        public LabeledDecimalEditText(Context context) : base(context)
        {
            init(context, null);
        }

        /// <summary>
        /// Hint animation is off during the assignment so a programmatic value does not animate the
        /// floating label. Any previous error is then cleared by marking the result as success.
        /// </summary>
        public decimal? Sum
        {
            get => decimalEditText.Sum;
            set
            {
                HintAnimationEnabled = false;
                decimalEditText.Sum = value;
                HintAnimationEnabled = true;
                SetValidationResult(ValidationResult.Success());
            }
        }

        public decimal? MaxSum
        {
            get => decimalEditText.MaxSum;
            set => decimalEditText.MaxSum = value;
        }

        /// <summary>
        /// Each subscription wraps the handler in its own focus lambda, which runs only when the
        /// inner editor loses focus.
        /// </summary>
        public event Action AfterLostFocus
        {
            add
            {
                decimalEditText.FocusChange += (_, focusEventArgs) =>
                {
                    if (!focusEventArgs.HasFocus) value();
                };
            }
            remove
            {
            }
        }

        public event Action SumChanged
        {
            add => decimalEditText.SumChanged += value;
            remove
            {
            }
        }

        /// <summary>
        /// The handler is attached to both the inner editor and this layout, so a tap on either
        /// part raises it.
        /// </summary>
        public event Action WhenClick
        {
            add
            {
                decimalEditText.Click += (_, __) => value();
                Click += (_, __) => value();
            }
            remove
            {
            }
        }
        
        public bool IsVisible
        {
            get => Visibility == ViewStates.Visible;
            set => Visibility = value.ToVisible();
        }
        
        public Color InputTextColor
        {
            get => inputTextColor;
            set
            {
                decimalEditText.SetTextColor(value);
                inputTextColor = value;
            }
        }


        private void init(Context context, IAttributeSet attributSet)
        {
            // The editor is created in code under the SpecialEditText style and added as the
            // layout's child, matching the parent's width.
            decimalEditText = new DecimalEditText(new ContextThemeWrapper(context, Resource.Style.SpecialEditText));

            LinearLayout.LayoutParams lenearLayoutParams = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent,
                LinearLayout.LayoutParams.WrapContent);
            
            decimalEditText.SetMaxLines(1);
            
            AddView(decimalEditText, lenearLayoutParams);

            TypedArray styledAttributes = null;
            try
            {
                styledAttributes =
                    context.ObtainStyledAttributes(attributSet, Resource.Styleable.LabeledNumberEditText);
                // These attribute indices come from the LabeledNumberEditText styleable: 0 is the
                // hint, 1 the maximum character count, and 2 an integer used as MaxSum.
                var hint = styledAttributes.GetText(0);
                if (hint != null)
                {
                    Hint = hint;
                }
                var maxLength = styledAttributes.GetInteger(1, 0);
                if (maxLength > 0)
                {
                    // SetFilters replaces the editor's whole filter array, so this length filter
                    // becomes the only filter set here.
                    decimalEditText.SetFilters(new IInputFilter[] {new InputFilterLengthFilter(maxLength)});
                }
                var defaultSum = styledAttributes.GetInteger(2, 0);
                // A zero or missing value at index 2 leaves MaxSum untouched.
                if (defaultSum > 0)
                {
                    MaxSum = defaultSum;
                }
                // When the field gains focus holding exactly 0, the value is cleared so the user
                // types into an empty field. A null Sum does not equal 0m, so an already empty
                // field is left alone. Going through the Sum property also resets validation to
                // success.
                decimalEditText.FocusChange += (_, focusEventArgs) =>
                {
                    if (focusEventArgs.HasFocus)
                    {
                        if (Sum == 0m)
                        {
                            Sum = null;
                        }
                    }
                };
            }
            finally
            {
                styledAttributes?.Recycle();
            }
        }

        public override void SetValidationResult(ValidationResult result)
        {
            base.SetValidationResult(result);

            if (DefaultValidationMode)
            {
                // An error gets a single space, which gives a non-empty error text with no visible
                // message. A success sets an empty string.
                Error = result.IsError ? " " : "";
            }
        }
    }
}
