/*
 * Produces the next number for a document type by collecting the numbers of existing documents of
 * that type dated within a year's range and passing them, in a fixed order, to NumberGenerator.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentNumberGenerator
    {
        private readonly IOrganizationScope organizationScope;
        private readonly NumberGenerator numberGenerator;

        public DocumentNumberGenerator(IOrganizationScope organizationScope, NumberGenerator numberGenerator)
        {
            this.organizationScope = organizationScope;
            this.numberGenerator = numberGenerator;
        }

        public string Generate(MobileDocumentType documentType, int? year = null)
        {
            return numberGenerator.Generate(SelectSortedNumbers(documentType, year));
        }

        /// <summary>
        /// Sorts by creation time ascending, breaking ties by latest RemoteUpdated, then highest
        /// RemoteRevision; the first ToArray materialises the sorted documents before only their
        /// numbers are taken.
        /// </summary>
        private string[] SelectSortedNumbers(MobileDocumentType documentType, int? year)
        {
            return QueryDocuments(documentType, year)
                .OrderBy(document => document.Created)
                .ThenByDescending(document => document.RemoteUpdated)
                .ThenByDescending(document => document.RemoteRevision)
                .ToArray()
                .Select(document => document.Number)
                .ToArray();
        }

        private ITableQuery<DomainModel.Documents.Document> QueryDocuments(MobileDocumentType documentType, int? year)
        {
            // NumberGenerator supplies the range for the given year, and the range is half-open,
            // so a document dated exactly at end is excluded.
            var begin = numberGenerator.GetBeginDate(year);
            var end = numberGenerator.GetEndDate(year);

            return organizationScope
                .Select<DomainModel.Documents.Document>()
                .Where(x => x.Date >= begin && x.Date < end)
                .Where(document => document.Type == documentType);
        }
    }
}
