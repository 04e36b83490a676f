/*
 * Produces the next document number for a cash "ПКО" or "РКО" line. It collects the document
 * numbers of such cash lines that have the same IsCredit value and are dated within the period
 * NumberGenerator returns for the line's year. Those numbers are ordered by RemoteUpdated and
 * passed to NumberGenerator.Generate.
 */
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class PaymentNumberGenerator
    {
        private readonly IOrganizationScope organizationScope;
        private readonly NumberGenerator numberGenerator;

        public PaymentNumberGenerator(IOrganizationScope organizationScope, NumberGenerator numberGenerator)
        {
            this.organizationScope = organizationScope;
            this.numberGenerator = numberGenerator;
        }

        public string Generate(KdrLine kdrLine)
        {
            return numberGenerator.Generate(SelectSortedNumbers(kdrLine));
        }

        /// <summary>
        /// This is the same condition QueryPayments filters on, so it tells whether a line belongs
        /// to a numbered sequence at all.
        /// </summary>
        public static bool IsNeedToGenerate(KdrLine kdrLine)
        {
            return kdrLine.FormOfMoney == MobileFormOfMoney.Cash &&
                   (kdrLine.KdrDocumentTypeCode == "ПКО" || kdrLine.KdrDocumentTypeCode == "РКО");
        }

        private string[] SelectSortedNumbers(KdrLine kdrLine)
        {
            // The first ToArray runs the ordered query, so the projection to document numbers
            // happens in memory.
            return QueryPayments(kdrLine)
                .OrderBy(payment => payment.RemoteUpdated)
                .ToArray()
                .Select(payment => payment.DocumentNumber)
                .ToArray();
        }

        private ITableQuery<KdrLine> QueryPayments(KdrLine kdrLine)
        {
            var beginDate = numberGenerator.GetBeginDate(kdrLine.Date.Year);
            var endDate = numberGenerator.GetEndDate(kdrLine.Date.Year);
            // Only lines with the same IsCredit value as kdrLine, dated inclusively between the
            // begin and end dates, feed the numbering.
            return organizationScope
                .Select<KdrLine>()
                .Where(x =>
                    x.FormOfMoney == MobileFormOfMoney.Cash &&
                    (x.KdrDocumentTypeCode == "ПКО" || x.KdrDocumentTypeCode == "РКО") &&
                    x.IsCredit == kdrLine.IsCredit &&
                    x.Date >= beginDate && x.Date <= endDate);
        }
    }
}
