/*
 * Produces the next free document number by incrementing the trailing digit run of the last number
 * and keeping its prefix. It also gives year bounds taken from the date service's local time.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Kontur.Elba.Mobile.Core.Common;

namespace Kontur.Elba.Mobile.Core.Business
{
    public class NumberGenerator
    {
        private readonly IDateTimeService dateService;
        private readonly Regex regex;

        public NumberGenerator(IDateTimeService dateService)
        {
            this.dateService = dateService;
            // RightToLeft with a lazy prefix takes up to 18 trailing digits, one fewer than
            // long.MaxValue has, so long.Parse cannot overflow. Any longer run of digits spills
            // into the prefix.
            regex = new Regex($@"^(.*?)(\d{{0,{long.MaxValue.ToString().Length - 1}}})$", RegexOptions.RightToLeft);
        }

        public virtual string Generate(string[] allNumbers)
        {
            // An empty array starts from "0", so the first number is "1".
            var lastNumber = allNumbers.LastOrDefault() ?? "0";
            var nextNumber = GetNextNumber(lastNumber);

            // Each taken candidate is incremented again until an unused one is found.
            while (allNumbers.Contains(nextNumber))
                nextNumber = GetNextNumber(nextNumber);

            return nextNumber;
        }

        public DateTime GetBeginDate(int? year = null)
        {
            return new DateTime(year ?? dateService.GetLocalNow().Year, 1, 1);
        }

        /// <summary>
        /// Exclusive end: for year Y it returns January 1 of Y + 1, pairing with GetBeginDate's
        /// January 1 of Y.
        /// </summary>
        public DateTime GetEndDate(int? year = null)
        {
            return new DateTime(year == null ? dateService.GetLocalNow().Year + 1 : year.Value + 1, 1, 1);
        }

        private string GetNextNumber(string lastNumber)
        {
            var match = regex.Match(lastNumber);
            // If the pattern finds no match, numbering restarts at "1".
            if (!match.Success)
                return "1";

            return match.Result("$1") + IncrementNumber(match.Result("$2"));
        }

        private static string IncrementNumber(string number)
        {
            // A number with no trailing digits gets "1" appended, for example "A" becomes "A1".
            if (number.Length == 0)
                return 1.ToString();

            var strNext = (long.Parse(number) + 1).ToString();
            // A leading zero keeps the width: "009" becomes "010". Without one the number may
            // grow: "99" becomes "100".
            return number[0] == '0' ? strNext.PadLeft(number.Length, '0') : strNext;
        }
    }
}
