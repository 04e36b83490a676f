/*
 * Numeric edit field that keeps a nullable decimal Sum in step with its text in both directions.
 * The notNeedToChange flag lets each side skip the echo of the other's change. The Sum setter
 * writes Text, and the AfterTextChanged call that follows returns early. The text handler sets the
 * flag before writing Sum, so the setter does not rewrite Text. SumChanged is raised for changes
 * that start in the text, not for Sum assigned in code.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class NumberEditText : SpecialEditText, IValidatable
    {
        public decimal? Sum
        {
            get => sum;
            set
            {
                sum = value;

                if (notNeedToChange)
                {
                    notNeedToChange = false;
                    return;
                }

                notNeedToChange = true;
                // For a null sum, ToString gives an empty string, so the field is cleared.
                Text = sum.ToString(); 
            }
        }

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public event Action SumChanged = () => { };
        private decimal? sum;
        private bool notNeedToChange;


        private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs afterTextChangedEventArgs)
        {
            if (notNeedToChange)
            {
                notNeedToChange = false;
                return;
            }
            
            try
            {
                if (Text.IsFilled())
                {
                    notNeedToChange = true;
                    // decimal.Parse uses the current culture's number format.
                    Sum = decimal.Parse(Text);
                }
                else
                {
                    notNeedToChange = true;
                    Sum = null;
                }
            }
            catch (OverflowException)
            {
                // On overflow, Sum drops to 0 and the text is cleared; both writes pass through
                // the setter and AfterTextChanged again.
                Sum = 0;
                Text = "";
            }
            catch (FormatException)
            {
                Sum = 0;
                if (!Text.IsFilled())
                {
                    notNeedToChange = true;
                    Text = "";
                }
            }

            SumChanged();
        }

        private void Init()
        {
            InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
            KeyListener = DigitsKeyListener.GetInstance("0123456789");

            AfterTextChanged += OnAfterTextChanged;
            FocusChange += OnFocusChange;
        }

        private void OnFocusChange(object sender, FocusChangeEventArgs focusChangeEventArgs)
        {
            if (!focusChangeEventArgs.HasFocus)
            {
                notNeedToChange = true;
                // The flag is set first so this rewrite is not parsed again, and Sum keeps its
                // value.
                Text = Text.Replace(".", ",");
            }
        }

        public NumberEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public NumberEditText(Context context) : base(context)
        {
            Init();
        }

        public NumberEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public NumberEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public NumberEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public void SetValidationResult(ValidationResult result)
        {
            // A single space shows the error marker with no message text; null clears it.
            Error = result.IsError ? " " : null;
        }
    }
}
