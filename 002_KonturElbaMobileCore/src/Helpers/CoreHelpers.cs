/*
 * Collects small shared helpers: a UTF-8 encoding without a byte-order mark, a Russian culture,
 * nullable unwrapping, near-zero tests, and shortcuts for enum values and Tasks.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class CoreHelpers
    {
        public static readonly Encoding UTF8WithoutPreamble = new UTF8Encoding(false);
        public static readonly CultureInfo russianCulture = new CultureInfo("ru-RU");

        public static T GetValueOrDie<T>(this T? value)
            where T : struct
        {
            if (value.HasValue == false)
            {
                throw new ArgumentNullException("value");
            }
            return value.Value;
        }

        /// <summary>
        /// This constructor gives 10 scaled by 10^-9, which is 0.00000001, the same threshold as
        /// the double below.
        /// </summary>
        private static readonly decimal eps = new decimal(10, 0, 0, false, 9);
        private static readonly double epsDouble = 0.00000001;

        /// <summary>
        /// Null counts as zero, and so does any value whose magnitude is below the threshold.
        /// </summary>
        public static bool NullOrZero(this decimal? value)
            => value == null || Math.Abs(value.Value) < eps;

        public static bool IsZero(this double value) => Math.Abs(value) < epsDouble;

        public static T[] GetEnumValues<T>() => Enum.GetValues(typeof(T)).Cast<T>().ToArray();

        public static Task<T> AsTask<T>(this T source) => Task.FromResult(source);
    }
}
