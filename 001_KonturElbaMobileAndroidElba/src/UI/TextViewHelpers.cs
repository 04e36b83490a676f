/*
 * Builds spannable money text in which the whole part is drawn in a main colour and the kopeck
 * part in a second colour. The first overload formats a decimal through MoneyHelpers and adds a
 * currency symbol. The extension overload takes text that is already formatted, splits it into
 * lines, and splits each line at commas.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Java.Lang;
using Kontur.Elba.Mobile.Core.Helpers;
using Object = Java.Lang.Object;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public static class TextViewHelpers
	{
		public static SpannableStringBuilder GetRubAndCopecksText(decimal sum, bool withCopecks, string currencySumbol, string leftText = "", Color? textColor = null, bool turnOffCopecsColor = false)
		{
			var mySpannable = new SpannableStringBuilder(leftText);
			char separator;

			if (!withCopecks)
			{
				var sumAndRub = MoneyHelpers.FormatWithoutCopecksAndWithSpaces(sum);
				// U+2009 is a thin space between the amount and the currency symbol.
				separator = '\u2009';
				mySpannable.Append(sumAndRub + separator + currencySumbol);
				// The main colour covers leftText and the number, but not the separator or the
				// symbol.
				mySpannable.SetSpan(new ForegroundColorSpan(textColor ?? Color.ParseColor("#1A1A1A")), 0, MoneyHelpers.FormatWithoutCopecksAndWithSpaces(sum).Length + leftText.Length, SpanTypes.ExclusiveExclusive);
				return mySpannable;
			}

			var array = new[] { MoneyHelpers.FormatWithoutCopecksAndWithSpaces(sum), MoneyHelpers.FormatOnlyCopecks(sum) };
			var leftTextCount = leftText.Length;
			mySpannable.Append(array[0]);
			if (array.Length == 1)
			{
				array[1] = ",00" + ' '.ToString() + currencySumbol;
			}
			else
			{
				separator = '\u2009';
				array[1] = ",";
				array[1] = array[1] + MoneyHelpers.FormatOnlyCopecks(sum) + separator + currencySumbol;
			}

			mySpannable.Append(array[1]);
			mySpannable.SetSpan(new ForegroundColorSpan(textColor ?? Color.ParseColor("#1A1A1A")), 0, array[0].Length + leftTextCount, SpanTypes.ExclusiveExclusive);
			// When the caller gives a colour, the kopeck span keeps its RGB and replaces its alpha
			// with 0x61, unless turnOffCopecsColor keeps the colour unchanged.
			var color = Color.ParseColor("#381A1A1A");
			if (textColor != null)
			{
				color = textColor.Value;
				if (!turnOffCopecsColor)
				{
					color.A = 0x61;
				}
			}

			// The span runs from the end of the whole part to the end of the suffix, so it covers
			// the comma, the kopecks, the separator and the symbol.
			mySpannable.SetSpan(new ForegroundColorSpan(color), array[0].Length + leftTextCount, array[0].Length + array[1].Length + leftTextCount, SpanTypes.ExclusiveExclusive);
			return mySpannable;
		}

		public static SpannableStringBuilder GetRubAndCopecksText(this string text, string separator = "\n", Color? textColor = null, bool turnOffCopecsColor = false)
		{
			var mySpannable = new SpannableStringBuilder();
			var strings = text.Split(separator);
			for (var i = 0; i < strings.Length; i++)
			{
				var currentValue = strings[i].Split(',');

				var currentString = new SpannableStringBuilder();
				// A comma is always appended after the first piece, so a line without one, such as
				// "100", becomes "100,".
				currentString.Append(currentValue[0] + ',');
				if (currentValue.Length == 2)
				{
					currentString.Append(currentValue[1]);
					var color = Color.ParseColor("#381A1A1A");
					if (textColor != null)
					{
						color = textColor.Value;
						if (!turnOffCopecsColor)
						{
							color.A = 0x61;
						}
					}

					// The span starts at the comma's index, so the comma takes the kopeck colour.
					// Lines with more than one comma get no kopeck span.
					currentString.SetSpan(new ForegroundColorSpan(color), currentValue[0].Length,
						currentValue[0].Length + currentValue[1].Length + 1, SpanTypes.ExclusiveExclusive);
				}

				// This checks the whole input text, not the current line.
				if (StringHelpers.IsFilled(text))
				{
					currentString.SetSpan(new ForegroundColorSpan(textColor ?? Color.ParseColor("#1A1A1A")), 0, currentValue[0].Length, SpanTypes.ExclusiveExclusive);
				}

				// The separator goes between lines only, never after the last one.
				if (i != strings.Length - 1)
				{
					currentString.Append(separator);
				}

				mySpannable.Append(currentString);
			}

			return mySpannable;
		}
	}
}
