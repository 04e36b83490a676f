/*
 * Prepares one document line item for display. It builds the name with an optional discount
 * suffix, a quantity-and-unit text that can be extended with price and currency, and an optional
 * Rnpt label. The raw item, its sum and position are kept alongside, and a non-empty set of
 * controversial values marks the row as a recognition error.
 */
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentFactureListItem
    {
        /// <summary>
        /// Thin space that separates quantity, the x sign, the price and the currency symbol.
        /// </summary>
        private string UTFThinsp => "\u2009";

        public DocumentFactureListItem(DocumentItem data, bool haveSum = true, bool withRnpt = false, string[] controversialValues = null)
        {
            ControversialValues = controversialValues;
            // An empty or null product name becomes a single space; a discount of zero or less
            // adds no suffix.
            Name = string.IsNullOrEmpty(data.ProductName)
                ? " "
                : (data.Discount > 0)
                    ? $"{data.ProductName}, скидка {data.Discount}%"
                    : data.ProductName;
            CountAndPrice = $"{MoneyHelpers.FormatIntDecimalWithSpaces(data.Quantity, 4, true)}{(string.IsNullOrEmpty(data.UnitName) ? "" : " " + data.UnitName)}";
            // With haveSum false, the text stops after quantity and unit, and no price or currency
            // is shown.
            if (haveSum)
                CountAndPrice += $"{UTFThinsp}x{UTFThinsp}{MoneyHelpers.FormatMoneyWithCopecksAndSpaces(data.Price, false)}{UTFThinsp}{MoneyHelpers.GetRubCurrencySumbol()}";

            Sum = data.Sum;
            DocumentItem = data;
            HaveSum = haveSum;
            Position = data.Position;
            // The label is set only when requested and the item's Rnpt is filled; otherwise it is
            // null.
            Rnpt = withRnpt && data.Rnpt.IsFilled() ? "РНПТ " + data.Rnpt : null;
            // A non-null but empty array does not count as a recognition error.
            IsRecognitionError = controversialValues != null && controversialValues.Any();
        }

        public string[] ControversialValues { get; }
        public string Name { get; set; }
        public string CountAndPrice { get; set; }
        public decimal? Sum { get; set; }
        public bool HaveSum { get; }
        public DocumentItem DocumentItem { get; }
        public bool IsRecognitionError { get; }
        public int Position { get; set; }
        public string Rnpt { get; set; }
    }
}
