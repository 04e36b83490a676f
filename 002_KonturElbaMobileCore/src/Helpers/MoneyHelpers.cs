/*
 * Parses amounts typed by the user, rounds them to two or seven decimals, and writes them as text
 * with a comma decimal separator and digit groups split by non-breaking or thin spaces. Formatting
 * uses .NET format strings ("N2", "0.00" or plain ToString), then replaces any dot with a comma,
 * so the output looks the same whether the format gave a dot or a comma. Many decimal overloads
 * only widen to decimal? and delegate, so null handling lives in the nullable versions. The class
 * also maps the payment-form enum to its combobox enum and back, and currency codes to symbols.
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    using System;
    using System.Collections.Generic;

    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
    using System.Globalization;

    // Этот класс должен быть максимально чистым. Только самые простые методы для работы с деньгами должны быть здесь

    public static class MoneyHelpers
    {
        // ReSharper disable once InconsistentNaming
        public const string RubleCharCode = "RUB";
        public const string RubleSymbol = "₽";
        /// <summary>
        /// Non-breaking space (U+00A0) and thin space (U+2009), used as digit-group separators
        /// below.
        /// </summary>
        public static string UTFNbsp => "\u00A0";
        public static string UTFThinsp => "\u2009";

        /// <summary>
        /// A null amount reads as 0.
        /// </summary>
        public static decimal GetValue(this decimal? value)
        {
            return value.GetValueOrDefault();
        }

        /// <summary>
        /// Values above 99 999 999 999,99 become 0, not the cap. Null stays null, because the
        /// lifted comparison with null is false. Example: 100000000000 → 0, and 5 → 5.
        /// </summary>
        public static decimal? GetMaxSum(this decimal? value)
        {
            const decimal maxValue = 99999999999.99m;
            return value > maxValue ? 0 : value;
        }
        
        /// <summary>
        /// Commas become dots and the text is parsed with the invariant culture, so "12,5" and
        /// "12.5" both give 12.5. Text that is still not a number after TrimSpaces makes
        /// decimal.Parse throw FormatException.
        /// </summary>
        public static decimal GetDecimal(string text)
        {
            return decimal.Parse(text.TrimSpaces().Replace(",", "."), CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Non-cash maps to Bank and cash maps to Cash; null or any other value gives All.
        /// </summary>
        public static MobileFormOfMoneyForCombobox ConvertFormOfMoneyForCombobox(MobileFormOfMoney? currentFormOfMoney)
        {
            if (currentFormOfMoney.HasValue)
            {
                switch (currentFormOfMoney.GetValueOrDefault())
                {
                    case MobileFormOfMoney.NonCashMoney:
                        return MobileFormOfMoneyForCombobox.Bank;
                    case MobileFormOfMoney.CashMoney:
                        return MobileFormOfMoneyForCombobox.Cash;
                }
            }

            return MobileFormOfMoneyForCombobox.All;
        }
        
        /// <summary>
        /// Reverse of the overload above: Bank and Cash map back, and All or anything else gives
        /// null, so null → All → null round-trips.
        /// </summary>
        public static MobileFormOfMoney? ConvertFormOfMoneyForCombobox(MobileFormOfMoneyForCombobox currentFormOfMoney)
        {
            switch (currentFormOfMoney)
            {
                case MobileFormOfMoneyForCombobox.Bank:
                    return MobileFormOfMoney.NonCashMoney;
                case MobileFormOfMoneyForCombobox.Cash:
                    return MobileFormOfMoney.CashMoney;
                default:
                    return null;
            }
        }

        public static string GetCaption(this MobileKdrDocumentType mobileKdrDocumentType)
        {
            // Uses ShortCaption when IsFilled accepts it; otherwise uses Caption, passed through
            // EmptyIfNull.
            return mobileKdrDocumentType.ShortCaption.IsFilled() ? mobileKdrDocumentType.ShortCaption : mobileKdrDocumentType.Caption.EmptyIfNull();
        }

        /// <summary>
        /// Null gives 0 instead of throwing; other values use the two-digit rounding below.
        /// </summary>
        public static decimal RoundWithCopeks(this decimal? sum)
        {
            if (!sum.HasValue)
            {
                return 0;
            }

            return sum.Value.RoundWithCopeks();
        }

        public static decimal RoundWithCopeks(this decimal sum)
        {
            // An overflow can only come from the multiplication inside RoundUp, for values near
            // decimal's limits. It returns decimal.MaxValue whatever the sign of the input.
            try
            {
                return RoundUp(sum, 2);
            }
            catch(OverflowException)
            {
                return decimal.MaxValue;
            }
        }

        /// <summary>
        /// Like RoundWithCopeks but keeps seven decimals, e.g. 0.123456789 → 1234567.89 → 1234568 →
        /// 0.1234568.
        /// </summary>
        public static decimal RoundWithLongCopeks(this decimal sum)
        {
            try
            {
                return RoundUp(sum, 7);
            }
            catch (OverflowException)
            {
                return decimal.MaxValue;
            }
        }

        /// <summary>
        /// Multiplies by 10^digits, rounds to an integer with midpoints away from zero, then
        /// divides back. This rounds to the nearest value, not upward: with digits 2, 1.005 → 100.5
        /// → 101 → 1.01, and 1.004 → 100.4 → 100 → 1.
        /// </summary>
        private static decimal RoundUp(decimal number, int digits)
        {
            var multiplier = Convert.ToDecimal(Math.Pow(10, digits));
            return Math.Round(number * multiplier, MidpointRounding.AwayFromZero) / multiplier;
        }

        /// <summary>
        /// Widens to decimal? and calls FormatMoneyWithCopecks, so the result has no digit groups,
        /// e.g. 1234.5 → "1234,50".
        /// </summary>
        public static string FormatMoneyWithCoopeks(this decimal sum)
        {
            return FormatMoneyWithCopecks(sum);
        }

        public static string FormatMoneyWithCoopeksIfHaveAndSpaces(this decimal sum, bool thinSpaces = false)
        {
            return FormatMoneyWithCoopeksIfHaveAndSpaces((decimal?)sum, thinSpaces);
        }
        
        /// <summary>
        /// Formats with space-separated groups and two decimals, then drops the fraction only when
        /// it is all zeros: 1234 → "1 234", and 1234.5 → "1 234,50". Splitting on the comma is
        /// unambiguous because group separators are spaces, never commas.
        /// </summary>
        public static string FormatMoneyWithCoopeksIfHaveAndSpaces(this decimal? sum, bool thinSpaces = false)
        {
            var withCopeksAndSpacess = FormatMoneyWithCopecksAndSpaces(sum, false, thinSpaces);

            var array = withCopeksAndSpacess.Split(',');
            if (array.Length > 1)
            {
                if (array[1] == "00" || array[1] == "0")
                {
                    return array[0];
                }
            }

            return withCopeksAndSpacess;
        }

        public static string FormatMoneyWithCopecks(this decimal? sum)
        {
            // Joins an integer part and a kopeck part computed separately, with no digit groups;
            // null gives "0,00", and 7.5 gives "7,50".
            return $"{FormatWithoutCopecks(sum)},{FormatOnlyCopecks(sum)}";
        }

        /// <summary>
        /// The new NumberFormatInfo keeps invariant defaults (dot decimal separator, groups of
        /// three) except for the group separator, so the current culture has no effect. "N2" gives
        /// exactly two decimals, e.g. 1234567.891 → "1 234 567,89", and null → "0,00".
        /// </summary>
        public static string FormatMoneyWithCopecksAndSpaces(this decimal? sum, bool hideZeroCopeck = false, bool thinSpaces = false)
        {
            var nfi = new NumberFormatInfo
                {
                    NumberGroupSeparator = thinSpaces 
                        ? UTFThinsp 
                        : UTFNbsp
                };

            var value = sum ?? 0;
            var result = value.ToString("N2", nfi).Replace(".", ",");

            // In N2 output ",00" can only be the fraction, so 1234 becomes "1 234".
            if (hideZeroCopeck)
            {
                result = result.Replace(",00", "");
            }

            return result;
        }

        /// <summary>
        /// roubleSign: the text puts the rouble sign after the amount; the amount reads the same,
        /// its groups joined by non-breaking spaces, so amount and sign stay on one line.
        /// </summary>
        public static string FormatMoneyWithCopecksAndSpaces(this decimal sum, bool roubleSign, bool hideZeroCopeck = false)
        {
            return FormatMoneyWithCopecksAndSpaces(sum, hideZeroCopeck);
        }

        public static string FormatMoneyWithCopecksAndSpaces(this decimal sum, bool hideZeroCopeck = false)
        {
            return FormatMoneyWithCopecksAndSpaces((decimal?)sum, hideZeroCopeck, false);
        }

        /// <summary>
        /// Takes the integer part of the "N2" output, so rounding happens first: 999.999 → "1
        /// 000,00" → "1 000" with thin-space groups; null → "0".
        /// </summary>
        public static string FormatWithoutCopecksAndWithSpaces(this decimal? value)
        {
            var nfi = new NumberFormatInfo { NumberGroupSeparator = UTFThinsp };
            var sum = value ?? 0;

            var result = sum.ToString("N2", nfi).Replace(".", ",").Split(',')[0];
            
            return result.IsEmpty() ? "0" : result;
        }

        public static string FormatWithoutCopecksAndWithSpaces(this decimal value)
        {
            return FormatWithoutCopecksAndWithSpaces((decimal?)value);
        }

        /// <summary>
        /// Rounds to fracDigits with midpoints away from zero, but both paths print at most two
        /// decimals. With trimZeros it uses "N2" with thin-space groups and strips trailing zeros
        /// (1234.5 → "1 234,5", 1234 → "1 234"). Without it, it uses "0.00" in the current culture
        /// with no groups (1234.5 → "1234,50").
        /// </summary>
        public static string FormatIntDecimalWithSpaces(this decimal value, int fracDigits = 2, bool trimZeros = false)
        {
            var nfi = new NumberFormatInfo { NumberGroupSeparator = UTFThinsp };
            var sum = Math.Round(value, fracDigits, MidpointRounding.AwayFromZero);
            
            var result = trimZeros ? sum.ToString("N2", nfi) : sum.ToString("0.00");
            result = result.Replace(".", ",");

            if (trimZeros && result.Contains(","))
            {
                result = result.TrimEnd('0');
                if (result.EndsWith(","))
                {
                    result = result.Remove(result.Length - 1, 1);
                }
            }

            return result;
        }

        public static string FormatIntDecimal(this decimal value, int fracDigits = 2, bool trimZeros = false)
        {
            return FormatIntDecimal((decimal?)value, fracDigits, trimZeros);
        }

        /// <summary>
        /// Null gives "" with trimZeros and "0,00" without. With trimZeros the value is printed by
        /// plain ToString, so up to fracDigits decimals remain: (1.2345678m, 7, true) →
        /// "1,2345678". Without trimZeros, "0.00" always prints two decimals.
        /// </summary>
        public static string FormatIntDecimal(this decimal? value, int fracDigits = 2, bool trimZeros = false)
        {
            if (!value.HasValue)
            {
                return trimZeros ? "" : "0,00";
            }

            var result = Math.Round(value.Value, fracDigits, MidpointRounding.AwayFromZero);
            
            var answer = trimZeros ? result.ToString() : result.ToString("0.00");
            answer = answer.Replace(".", ",");

            // Zeros are trimmed only when a comma is present, so integers such as 100 keep their
            // zeros. A trailing comma left over, as in "7,00" → "7,", is then removed.
            if (trimZeros && answer.Contains(","))
            {
                answer = answer.TrimEnd('0');
                if (answer.EndsWith(","))
                {
                    answer = answer.Remove(answer.Length - 1, 1);
                }
            }

            return answer;
        }

        /// <summary>
        /// Turns a displayed amount back into text for editing. After TrimSpaces, trailing zeros
        /// and a trailing separator are removed only if a separator is present, then non-breaking
        /// spaces are removed. Examples: "150,00" → "150" and "12,50" → "12,5". "0,00" ends as "0",
        /// which is returned as "" so the field opens empty.
        /// </summary>
        public static string PrepareMoneyForFocus(string value)
        {
            var answer = value.TrimSpaces();
            if (answer.Contains(".") || answer.Contains(","))
            {
                answer = answer.TrimEnd('0').TrimEnd(',').TrimEnd('.');
            }

            answer = answer.RemoveNonBreakSpaces();

            return answer == "0" ? "" : answer;
        }

        public static string FormatWithoutCopecks(this decimal? value)
        {
            // Integer part of FormatIntDecimal with trimmed zeros, so there are no groups:
            // 1234.567 → "1234,57" → "1234". Null gives "", which IsEmpty turns into the "0"
            // fallback.
            var result = value.FormatIntDecimal(2, true).Split(',')[0];
            
            return result.IsEmpty() ? "0" : result;
        }

        public static string FormatWithoutCopecks(this decimal value)
        {
            return FormatWithoutCopecks((decimal?)value);
        }

        public static string FormatOnlyCopecks(this decimal? value)
        {
            // Pads the kopecks to two digits: 7.5 → "7,5" → "50". An integer or null has no
            // fractional part and gives "00".
            var result = value.FormatIntDecimal(2, true).Replace(".", ",").Split(',');
            if (result.Length <= 1)
            {
                return "00";
            }

            if (result[1].Length != 1)
            {
                return result[1];
            }

            return result[1] + "0";
        }

        public static string FormatOnlyCopecks(this decimal value)
        {
            return FormatOnlyCopecks((decimal?)value);
        }

        /// <summary>
        /// Null and "RUB" give the ruble sign, and eight other codes have symbols. Any other code,
        /// e.g. "GBP", is returned unchanged.
        /// </summary>
        public static string GetCurrencySymbol(string code)
        {
            if (code == null || code == RubleCharCode)
            {
                return RubleSymbol;
            }

            switch (code)
            {
                case "USD":
                    return "$";
                case "EUR":
                    return "€";
                case "JPY":
                    return "¥";
                case "UAH":
                    return "₴";
                case "KZT":
                    return "₸";
                case "INR":
                    return "₹";
                case "TRY":
                    return "₺";
                case "AZN":
                    return "₼";
                default:
                    return code;
            }
        }

        public static string GetRubCurrencySumbol()
        {
            return GetCurrencySymbol(RubleCharCode);
        }
    }
}
