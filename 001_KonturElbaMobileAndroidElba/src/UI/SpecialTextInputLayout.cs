/*
 * Adds a warning state to TextInputLayout that uses the error line with a warning text style,
 * alongside the normal validation error. WarningText and SetValidationResult both go through
 * SetWarning when a warning is present. A passed validation therefore shows the warning instead of
 * clearing the line, and a failed one replaces it with ErrorText in the error style.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using System;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class SpecialTextInputLayout : TextInputLayout, IValidatable
    {
        private string warningText { get; set; }
        /// <summary>
        /// When true, the floating hint is turned off while a warning is shown.
        /// </summary>
        public bool ShouldNotMoveHintOnWarning { get; set; }

		public string WarningText
		{
			get => warningText;
			set
			{
                // The error is cleared before the style changes, so no old error text shows in the
                // new style.
                Error = null;
                warningText = value;
                if (value.IsFilled())
                {
                    SetWarning();
                    return;
                }
                SetErrorTextAppearance(Resource.Style.AppTheme_ErrorTextInputLayoutAppearance_TextAppearance_Design_Error);
                ErrorEnabled = false;
                // Restores the hint, which SetWarning may have turned off.
                HintEnabled = true;
            }
        }

        private void SetWarning()
        {
            // The style is switched before Error is set, so the text first appears with the
            // warning look.
            SetErrorTextAppearance(Resource.Style.AppTheme_ErrorTextInputLayoutAppearance_Warning);
            Error = warningText;
            ErrorEnabled = true;
            if (ShouldNotMoveHintOnWarning)
                HintEnabled = false;
        }

        /// <summary>
        /// Defaults to a single space, so a failed validation marks the field without a visible
        /// message unless this is set.
        /// </summary>
        public string ErrorText { get; set; } = " ";

        public SpecialTextInputLayout(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public SpecialTextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		public SpecialTextInputLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public SpecialTextInputLayout(Context context)
			: base(context)
		{
		}

		public virtual void SetValidationResult(ValidationResult result)
		{
            // A passed validation with a pending warning shows the warning instead of clearing the
            // line.
            if (!result.IsError && WarningText.IsFilled())
            {
                SetWarning();
                return;
            }
            SetErrorTextAppearance(Resource.Style.AppTheme_ErrorTextInputLayoutAppearance_TextAppearance_Design_Error);
            // Sets or clears the error text; ErrorEnabled then follows the same result.
            Error = (result.IsError) ? ErrorText : null;
            ErrorEnabled = result.IsError;
		}
	}
}
