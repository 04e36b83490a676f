/*
 * Adds styling, validation forwarding and hint control to EditText. Validation results are passed
 * on to a view registered through SetValidatableView, and SetParentSpecialTextInputLayout links
 * the enclosing layout so that setting Text in code skips the floating-hint animation. init
 * applies the Roboto font and the text and hint colours in every constructor.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class SpecialEditText : EditText, IValidatable
    {
        /// <summary>
        /// Receives the results passed to SetValidationResult; while it is null, those results are
        /// dropped.
        /// </summary>
        private IValidatable validatable;
        private SpecialTextInputLayout specialTextInputLayout;

        public void SetValidatableView(IValidatable validatable)
        {
            this.validatable = validatable;
        }

        public void SetParentSpecialTextInputLayout(SpecialTextInputLayout specialTextInputLayout)
        {
            this.specialTextInputLayout = specialTextInputLayout;
        }

        public SpecialEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) => init();

        public SpecialEditText(Context context) : base(context) => init();

        public SpecialEditText(Context context, IAttributeSet attrs) : base(context, attrs) => init();

        public SpecialEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) => init();

        public SpecialEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) => init();

        public event Action Focused
        {
            // Each subscriber is wrapped in a new FocusChange handler that fires only on gaining
            // focus. remove does nothing, so a subscriber stays attached for the view's lifetime.
            add => FocusChange += (_, focusEventArgs) => { if (focusEventArgs.HasFocus) value(); };
            remove { }
        }

        /// <summary>
        /// Hides the base Text property, so the hint handling applies only when the property is
        /// used through the SpecialEditText type.
        /// </summary>
        public new string Text
        {
            get => base.Text;
            set
            {
                if (specialTextInputLayout != null)
                {
                    // Turning the hint animation off around the assignment makes the hint move to
                    // its final place at once, instead of animating on every programmatic change.
                    specialTextInputLayout.HintAnimationEnabled = false;
                }
                base.Text = value;
                if (specialTextInputLayout != null)
                {
                    specialTextInputLayout.HintAnimationEnabled = true;
                }
            }
        }

        /// <summary>
        /// Called from every constructor, including the JNI one.
        /// </summary>
        private void init()
        {
            FontHelpers.SetRobotoRegular(this);
            SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.et_text_color));
            SetHintTextColor(UIHelpersAndroid.GetColorObjectCrossplatform(Context, Resource.Color.et_hint_color));
        }

        public void SetValidationResult(ValidationResult result)
        {
            validatable?.SetValidationResult(result);
        }
    }
}
