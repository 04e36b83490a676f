/*
 * Reformats the account number typed into the inner number field with
 * BankAccountHelpers.AccountNumberSplit on every text change, and keeps the caret next to the same
 * digits when that changes the length. A flag skips the TextChanged event raised by the field's
 * own rewrite. A 24-character formatted value turns on a long-click copy to the clipboard. Number
 * reads the text with spaces removed and writes the formatted value with hint animation switched
 * off.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System;
using Android.Text;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public class BankAccountNumberEditText : LabeledNumberEditText
	{
		/// <summary>
		/// Set just before the handler writes reformatted text back. The TextChanged raised by that
		/// write then clears it and returns at once, so the handler does not reformat its own
		/// output in a loop.
		/// </summary>
		private bool notUpdateThis;

		public BankAccountNumberEditText(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
        {
        }

		public BankAccountNumberEditText(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			initNew(context);
		}

		public BankAccountNumberEditText(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			initNew(context);
		}

		public BankAccountNumberEditText(Context context)
			: base(context)
		{
			initNew(context);
		}

		private void initNew(Context context)
		{
			numberEditText.TextChanged += (sender, args) =>
			{
				if (notUpdateThis)
				{
					notUpdateThis = false;
					return;
				}
				string textBefore = args.Text.ToString();
				string textAfter = BankAccountHelpers.AccountNumberSplit(args.Text.ToString());
				if (textAfter.Length != textBefore.Length)
				{
					var selectionStart = numberEditText.SelectionStart;
					notUpdateThis = true;
					numberEditText.Text = textAfter;
					// The caret moves by the change in length. For example, a caret at 5 with text
					// growing from 5 to 6 characters lands at 6, after the inserted separator.
					numberEditText.SetSelection(selectionStart + textAfter.Length - textBefore.Length);
				}
				// The copy listener is attached only while the formatted text is exactly 24
				// characters long, and is removed (null) for any other length.
				numberEditText.SetOnLongClickListener(textAfter.Length == 24 ? new OnLongClickListener(_ => SetOnLongClickListener(context)) : null);
			};
		}

		private void SetOnLongClickListener(Context context)
		{
			var androidClipboardManager = (Android.Content.ClipboardManager)context.ApplicationContext.GetSystemService("clipboard");
			androidClipboardManager.PrimaryClip = ClipData.NewPlainText(numberEditText.Text, numberEditText.Text.TrimSpaces());
			Toast.MakeText(context, "Номер счёта скопирован", ToastLength.Short).Show();
		}

		public new string Number
		{
			get
			{
				return numberEditText.Text.Replace(" ", "");
			}
			set
			{
				HintAnimationEnabled = false;
				// Comparing first avoids assigning identical text, which would raise TextChanged
				// and run the formatting handler again.
				if (BankAccountHelpers.AccountNumberSplit(value) != numberEditText.Text)
				{
					numberEditText.Text = BankAccountHelpers.AccountNumberSplit(value);
				}
				HintAnimationEnabled = true;
			}
		}

	}
}
