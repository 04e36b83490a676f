/*
 * Numeric text field that keeps a rounded decimal Sum in step with its text. Typing parses the
 * text into Sum, and setting Sum rewrites the text. The notNeedToChange flag breaks the loop
 * between the two: each programmatic write sets it so the echoing handler returns once and clears
 * it. Focus switches the text between an editing form and the formatted display form, and an input
 * filter rejects edits whose parsed value exceeds MaxSum.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Java.Lang;

using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public class DecimalEditText : SpecialEditText, IValidatable, TextView.IOnEditorActionListener
	{
		private decimal? sum;

		/// <summary>
		/// One-shot guard, set before a programmatic change so the next Sum setter or text handler
		/// returns early and resets it.
		/// </summary>
		private bool notNeedToChange;

		private LengthFilter lengthFilter;

		public event Action SumChanged;

		public decimal? MaxSum
		{
			// The filter is created in Init, which every constructor calls.
			get => lengthFilter?.MaxSum;
			set
			{
				if (lengthFilter != null)
				{
					lengthFilter.MaxSum = value;
				}
			}
		}

		public int FracDigits { get; set; } = 2;

		public bool TrimZeros { get; set; }

		public DecimalEditText(Context context) : base(context)
		{
			Init();
		}

		public DecimalEditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public DecimalEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			Init();
		}

		public DecimalEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base(context, attrs, defStyleAttr, defStyleRes)
		{
			Init();
		}

		public decimal? Sum
		{
			get => sum;
			set
			{
				// Rounds to FracDigits away from zero: 1.005 with 2 digits becomes 1.01.
				sum = value == null ? (decimal?)null : System.Math.Round(value.Value, FracDigits, MidpointRounding.AwayFromZero);
				if (notNeedToChange)
				{
					notNeedToChange = false;

					return;
				}

				notNeedToChange = true;
				// Writing Text raises AfterTextChanged, which sees the flag and stops without
				// parsing again.
				Text = sum == null ? "" : MoneyHelpers.FormatIntDecimal(value, FracDigits, TrimZeros);
			}
		}

		private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs afterTextChangedEventArgs)
		{
			if (notNeedToChange)
			{
				notNeedToChange = false;

				return;
			}

			try
			{
				// Set so the Sum setter below stores the value without rewriting the text the user
				// is typing.
				notNeedToChange = true;
				Sum = Text.IsFilled() ? (decimal?)MoneyHelpers.GetDecimal(Text) : null;
			}
			catch (System.FormatException)
			{
				// Unparseable text clears Sum; text that is empty once separators are removed, or
				// that starts with a separator, is wiped. Example: "." becomes "".
				Sum = null;

				if (!Text.Replace(".", "").Replace(",", "").IsFilled() ||
						Text.StartsWith(".") || Text.StartsWith(","))
				{
					notNeedToChange = true;

					Text = "";
				}
			}
			catch (System.OverflowException)
			{
				// A value too large to parse wipes the text.
				notNeedToChange = true;

				Text = "";
			}

			SumChanged?.Invoke();
		}

		private void Init()
		{
			InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
			AfterTextChanged += OnAfterTextChanged;
			FocusChange += OnFocusChange;
			ImeOptions = ImeAction.Done;
			SetOnEditorActionListener(this);
			lengthFilter = new LengthFilter();
			SetFilters(new IInputFilter[] { lengthFilter });
		}

		private void OnFocusChange(object sender, FocusChangeEventArgs focusChangeEventArgs)
		{
			if (focusChangeEventArgs.HasFocus)
			{
				notNeedToChange = true;

				Text = MoneyHelpers.PrepareMoneyForFocus(Text);
			}
			else
			{
				notNeedToChange = true;

				Text = MoneyHelpers.FormatIntDecimal(Sum, FracDigits, TrimZeros);
			}
		}

		public DecimalEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Init();
		}

		public new void SetValidationResult(ValidationResult result)
		{
			// Any error sets a single-space error text, marking the field without showing a
			// message.
			Error = result.IsError ? " " : null;
		}

		public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
		{
			// Done clears focus, so OnFocusChange reformats the text; returning false lets default
			// handling continue.
			if (actionId == ImeAction.Done)
				ClearFocus();
			return false;
		}

		private class LengthFilter : Java.Lang.Object, IInputFilter
		{
			public decimal? MaxSum { get; set; }

			/// <summary>
			/// Builds the text as it would be after the edit and returns an empty replacement to
			/// reject it if it parses above MaxSum; returning null accepts the edit, including when
			/// the result does not parse.
			/// </summary>
			public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
			{
				var result = dest.SubSequence(0, dstart) + source.SubSequence(start, end) + dest.SubSequence(dend, dest.Length());

				try
				{
					var result2 = MoneyHelpers.GetDecimal(result);
					if (MaxSum != null && result2 > MaxSum)
						return new Java.Lang.String("");
				}
				catch { }

				return null;
			}
		}
	}
}
