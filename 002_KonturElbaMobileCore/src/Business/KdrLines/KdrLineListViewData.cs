/*
 * One row of the money-line list: the line itself plus prepared display values such as contractor
 * name, date text, sum and highlighted fragments.
 */
using System.Dynamic;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineListViewData
    {
        public KdrLine KdrLine { get; set; }

        public string ContractorName { get; set; }

        public bool IsNewMonth { get; set; }

        public enum ViewMode
        {
            Payment,
            Date,
            Sum,
            /// <summary>
            /// The aliases share values with the first three members, so Normal equals Payment, and
            /// neither comparisons nor switches can tell them apart.
            /// </summary>
            Normal = Payment,
            DateEquality = Date,
            SumOfKdrsForGivenDate = Sum,
        }

        public long ConnectedDocumentsCount { get; set; }

        public string CurrencySumbol { get; set; }
        public string Date { get; set; }
        public string[] HighlightedText { get; set; }
        public decimal Sum { get; set; }
        public ViewMode Mode { get; set; }
    }
}
