/*
 * Describes one row of a money card list, built through the two factory methods. A row is either a
 * header carrying only a title, or a line with a title, an optional sum and a currency symbol.
 */
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.MainScreen
{
    public class MoneyCardItem
    {
        public string Title { get; set; }

        public string Currency { get; set; }

        public bool IsHeader { get; set; }

        public decimal? Sum { get; set; }

        public bool Last { get; set; }

        public static MoneyCardItem CreateHeader(string headerTitle)
        {
            return new MoneyCardItem
            {
                Title = headerTitle,
                IsHeader = true
            };
        }

        /// <summary>
        /// When currency is null, the ruble symbol from MoneyHelpers is used; Sum may stay null,
        /// and both factories leave Last false.
        /// </summary>
        public static MoneyCardItem CreateLine(string headerTitle, decimal? sum, string currency = null)
        {
            return new MoneyCardItem
            {
                Title = headerTitle,
                IsHeader = false,
                Sum = sum,
                Currency = currency ?? MoneyHelpers.GetRubCurrencySumbol()
            };
        }
    }
}
