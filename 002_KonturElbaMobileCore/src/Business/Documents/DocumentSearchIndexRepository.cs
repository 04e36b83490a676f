/*
 * Maintains a full-text index of documents for the current organization and answers paged searches
 * over it. Each document's search text is built from its number, titles, two date formats,
 * comment, product names, summed item amounts, contractor names and deal name, then normalized and
 * stored as one row per document. UpdateIndex first widens a change set into every affected
 * document, with contractors, items and deals looked up from organizationScope. It then deletes
 * those documents' old rows and inserts fresh ones. CreateIndex inserts straight from the given
 * data when neither its contractors nor its item groups are empty, and otherwise defers to
 * UpdateIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Deals;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Profiler;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage.FullText;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentSearchIndexRepository : IFtsIndex
    {
        /// <summary>
        /// Store that InsertFts writes into: one row per document with Id, OrganizationId, Updated,
        /// Date, Type and SearchText, which GetDocumentIds filters and sorts on.
        /// </summary>
        private readonly FullTextSearchStore<DocumentFTSIndex> documentsFTS;
        private readonly IOrganizationContext organizationContext;
        private readonly IOrganizationScope organizationScope;
        private readonly IProfiler profiler;

        public DocumentSearchIndexRepository(FullTextSearchStore<DocumentFTSIndex> documentsFTS, IOrganizationContext organizationContext, IOrganizationScope organizationScope, IProfiler profiler)
        {
            this.documentsFTS = documentsFTS;
            this.organizationContext = organizationContext;
            this.organizationScope = organizationScope;
            this.profiler = profiler;
        }

        /// <summary>
        /// Returns ids of the current organization's documents that match the lowercased search
        /// text, newest Date first with ties broken by Updated, skipping offset and taking count.
        /// Outcoming mode restricts results to the outgoing type set, and any other mode uses the
        /// incoming set.
        /// </summary>
        public IEnumerable<Guid> GetDocumentIds(int offset, int count, string searchText, DocumentsQuerieMode mode)
        {
            var documentTypes = mode == DocumentsQuerieMode.Outcoming
                ? MobileDocumentTypesOutgoing.Types
                : MobileDocumentTypesIncoming.Types;

            // The second parameter is a raw condition rather than a name-value pair, built only
            // from the integer values of the type enum; types 1 and 3, for example, give "(Type =
            // 1 OR Type = 3)".
            var filterParams = new[]
                               {
                                   new CommandParameter("OrganizationId", organizationContext.GetOrDefault()),
                                   new CommandParameter("(" + documentTypes
                                                                  .Select(x => "Type = " + (int)x)
                                                                  .JoinStrings(" OR ") + ")"),
                               };

            return
                documentsFTS.FindIdsByFulltext(searchText.ToLowerInvariant(), "Date DESC,Updated DESC", offset, count, filterParams);
        }

        public void DeleteIndex(Guid documentId)
        {
            documentsFTS.Delete(documentId);
        }

        /// <summary>
        /// If the document still exists, it is wrapped in a change set holding only itself, and
        /// UpdateIndex fetches its contractor, items and deal from stored data. If it is gone, only
        /// its row is removed.
        /// </summary>
        public void UpdateByDocument(Guid documentId)
        {
            var document = organizationScope.GetByIdOrDefault<Document>(documentId);

            if (document != null)
            {
                var changedDataAdaptedToFts = new ChangedDataAdaptedToFTS();
                changedDataAdaptedToFts.Documents = new [] { document };
                UpdateIndex(changedDataAdaptedToFts);
            }
            else
            {
                DeleteIndex(documentId);
            }
        }

        /// <summary>
        /// Bulk path: when the change set already carries contractors and item groups, rows are
        /// inserted directly with no deletion and no lookup of related stored data.
        /// </summary>
        public void CreateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            if (changedDataAdaptedToFts.Contractors.IsEmpty() || 
                changedDataAdaptedToFts.DocumentItemsForDocuments.IsEmpty())
            {
                UpdateIndex(changedDataAdaptedToFts);
                return;
            }

            var data = GetIndexData(changedDataAdaptedToFts);
            InsertFts(data);
        }

        /// <summary>
        /// Old rows of every document in the widened map are deleted before inserting, so a
        /// reindexed document does not end up with two rows.
        /// </summary>
        public void UpdateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            var indexObjects = CreateUpdateIndexMap(changedDataAdaptedToFts);
            foreach (var document in indexObjects.Documents)
            {
                DeleteIndex(document.Id);
            }

            var data = GetIndexData(indexObjects);
            InsertFts(data);
        }

        public bool HaveIndex()
        {
            return documentsFTS.HaveAny();
        }

        /// <summary>
        /// ToArray runs inside the profiler step, so the projection is done and timed there instead
        /// of being deferred past the using block. Updated takes the later of the local and remote
        /// timestamps. SingleOrDefault on the lookup yields that document's item group, or null
        /// when it has no items.
        /// </summary>
        private IEnumerable<DocumentFTSIndex> GetIndexData(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            using (profiler.Step("GetIndexData"))
            {
                return changedDataAdaptedToFts
                    .Documents
                    .Select(
                        doc =>
                        new DocumentFTSIndex
                        {
                            Id = doc.Id,
                            OrganizationId = doc.OrganizationId,
                            Updated = doc.LocalUpdated > doc.RemoteUpdated ? doc.LocalUpdated : doc.RemoteUpdated,
                            Date = doc.Date,
                            Type = doc.Type,
                            SearchText =
                                StringHelpers.GetFormattedSearchText(GetSearchText(
                                                          doc,
                                                          changedDataAdaptedToFts.DocumentItemsForDocuments.SingleOrDefault(
                                                              x => x.Key == doc.Id),
                                                          GetContractorForSearchText(changedDataAdaptedToFts, doc),
                                                          GetDealForSearchText(changedDataAdaptedToFts, doc)))
                        }).ToArray();
            }
        }

        /// <summary>
        /// Returns the contractor only when the document has a non-empty contractor id present in
        /// the change set's dictionary; otherwise null, which blanks both contractor name fields in
        /// the search text.
        /// </summary>
        private static Contractor GetContractorForSearchText(ChangedDataAdaptedToFTS changedDataAdaptedToFts, Document doc)
        {
            return (doc.ContractorId == null ||
                    doc.ContractorId == Guid.Empty ||                    
                    !changedDataAdaptedToFts.Contractors.ContainsKey(doc.ContractorId.Value))
                       ? null
                       : changedDataAdaptedToFts.Contractors[doc.ContractorId.Value];
        }

        /// <summary>
        /// Same rule as for contractors: a null, empty or unknown deal id yields null, and the deal
        /// name is left out of the search text.
        /// </summary>
        private static Deal GetDealForSearchText(ChangedDataAdaptedToFTS changedDataAdaptedToFts, Document doc)
        {
            return (doc.DealId == null ||
                    doc.DealId == Guid.Empty ||                    
                    !changedDataAdaptedToFts.Deals.ContainsKey(doc.DealId.Value))
                       ? null
                       : changedDataAdaptedToFts.Deals[doc.DealId.Value];
        }

        /// <summary>
        /// Builds a complete change set for reindexing: every document touched directly, through a
        /// changed contractor or through changed items, plus the contractors, items and deals those
        /// documents need.
        /// </summary>
        private ChangedDataAdaptedToFTS CreateUpdateIndexMap(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            // Contractor keys become nullable so they can be compared with Document.ContractorId
            // in SelectDocumentByContractorId.
            var contractorsGuids = changedDataAdaptedToFts.Contractors
                .EmptyIfNull().Select(x => (Guid?)x.Key).ToArray();
            var documentsOrgByContractors = 
                SelectDocumentByContractorId(contractorsGuids);

            // Union of changed documents, stored documents of changed contractors and owners of
            // changed items, deduplicated. For example, a changed document A and a changed
            // contractor used by A and B give {A, B}.
            var documentIds = changedDataAdaptedToFts.Documents.Select(x => x.Id)
                .Concat(documentsOrgByContractors.Select(x => x.Id))
                .Concat(changedDataAdaptedToFts.DocumentItemsForDocuments.EmptyIfNull().Select(x => x.Key))
                .Distinct()
                .ToArray();

            using (profiler.Step("CreateUpdateIndexMap"))
            {
                //при синхронизации organizationScope уже видны сохраненные данные, поэтому нужно делать проверку на то
                //что там были документы до сохранения.
                //Работает только потому что при загрузки документов данных нет и этот метод вызывается до сохранения данных.

                var documents = organizationScope.Select<Document>().Count() == 0 
                    ? changedDataAdaptedToFts.Documents
                    : organizationScope.SelectByIdArray<Document>(documentIds);
                // Once contractors are stored, they are reloaded for the selected documents only,
                // so contractor values in the incoming change set are not used.
                Contractor[] contractors;

                if (organizationScope.Select<Contractor>().Count() == 0)
                    contractors = changedDataAdaptedToFts.Contractors?.Values.ToArray() ?? new Contractor[0];
                else
                {
                    var contractorsIds = documents.Where(x => x.ContractorId != null).Select(x => x.ContractorId.Value).Distinct().ToArray();
                    contractors = organizationScope.SelectByIdArray<Contractor>(contractorsIds);
                }

                // Items are reloaded for all collected document ids when any items are stored;
                // otherwise the incoming flat item list is used.
                DocumentItem[] documentItems;
                if (organizationScope.Select<DocumentItem>().Count() == 0)
                    documentItems = changedDataAdaptedToFts.DocumentItems ?? new DocumentItem[0];
                else
                {
                    documentItems = SelectDocumentItemByDocumenId(documentIds);
                }

                // Deals follow the same rule as contractors: incoming values when none are stored,
                // otherwise a reload by the selected documents' deal ids.
                Deal[] dealItems;
                if (organizationScope.Select<Deal>().Count() == 0)
                    dealItems = changedDataAdaptedToFts.Deals?.Values.ToArray() ?? new Deal[0];
                else
                {
                    var dealIds = documents.Where(x => x.DealId != null).Select(x => x.DealId.Value).Distinct().ToArray();
                    dealItems = organizationScope.SelectByIdArray<Deal>(dealIds);
                }

                // The result has the input's shape, so GetIndexData can read items by document id
                // through the lookup and contractors and deals by id through the dictionaries.
                return new ChangedDataAdaptedToFTS()
                                          {
                                              Contractors = contractors.ToDictionary(x => x.Id),
                                              Documents = documents,
                                              DocumentItemsForDocuments = documentItems.ToLookup(x => x.DocumentId),
                                              DocumentItems = documentItems,
                                              Deals = dealItems.ToDictionary(x => x.Id),
                                          };
            }
        }

        /// <summary>
        /// Queries items in chunks of 50 document ids (index / 50) and concatenates the results;
        /// 120 ids run as chunks of 50, 50 and 20.
        /// </summary>
        private DocumentItem[] SelectDocumentItemByDocumenId(Guid[] guids)
        {
            var result = new List<DocumentItem>();
            foreach (var partOfGuids in guids.Select((s, i) => new { Value = s, Index = i })
                                             .GroupBy(x => x.Index/50)
                                             .Select(grp => grp.Select(x => x.Value).ToArray()))
            {
                if (partOfGuids.Any())
                {
                    result.AddRange(organizationScope.Select<DocumentItem>()
                                                     .Where(x => partOfGuids.Contains(x.DocumentId))
                                                     .ToArray());
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Same 50-id chunking as for items, collecting stored documents whose contractor id is in
        /// each chunk.
        /// </summary>
        private Document[] SelectDocumentByContractorId(Guid?[] guids)
        {
            var result = new List<Document>();
            foreach (var partOfGuids in guids.Select((s, i) => new { Value = s, Index = i })
                                             .GroupBy(x => x.Index/50)
                                             .Select(grp => grp.Select(x => x.Value).ToArray()))
            {
                if (partOfGuids.Any())
                {
                    result.AddRange(organizationScope.Select<Document>()
                                                     .Where(x => partOfGuids.Contains(x.ContractorId))
                                                     .ToArray());
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Passes the pieces in a fixed order: item text, contractor name (null turned into empty),
        /// short name, deal name, number, generated title, date as DDMMYYYY and in the DMMMMYYYY
        /// form, stored title and comment.
        /// </summary>
        private static string GetSearchText(Document document, IEnumerable<DocumentItem> documentItems, Contractor contractor, Deal deal)
        {
            return FTSHelpers.GetValidSearchStringFromArray(
                GetIndexByDocumentItems(documentItems),
                contractor != null ? contractor.Name.EmptyIfNull() : "",
                contractor != null ? contractor.GetShortName() : "",
                deal != null ? deal.Name : "",
                document.Number,
                document.GetTitle(),
                document.Date.GetDDMMYYYY(),
                document.Date.GetDMMMMYYYY(),
                document.Title,
                document.Comment);
        }

        /// <summary>
        /// Product names are trimmed, stripped of quotes and joined with spaces, followed by the
        /// total of all non-null sums. Null input gives an empty string, while an empty sequence
        /// still appends a formatted zero total.
        /// </summary>
        private static string GetIndexByDocumentItems(IEnumerable<DocumentItem> documentItems)
        {
            if (documentItems == null)
            {
                return "";
            }

            decimal sum = 0.0m;
            var sb = new StringBuilder();
            foreach (var documentItem in documentItems)
            {
                if (documentItem.ProductName != null)
                {
                    sb.Append(documentItem.ProductName.TrimSafe().RemoveQuotes()).Append(" ");
                }

                if (documentItem.Sum != null)
                {
                    sum += documentItem.Sum.Value;
                }
            }

            // Ordinary and non-breaking spaces are removed, so a formatted amount that contains
            // spaces becomes one unbroken token.
            sb.Append(sum.FormatMoneyWithCoopeks().Replace(" ", "").RemoveNonBreakSpaces());

            return sb.ToString();
        }

        /// <summary>
        /// Inserts rows one by one. Type is stored as its integer value so the "Type = n" condition
        /// in GetDocumentIds matches it.
        /// </summary>
        private void InsertFts(IEnumerable<DocumentFTSIndex> data)
        {
            using (profiler.Step("IndexDocuments"))
            {
                foreach (var ftsdate in data)
                {
                    documentsFTS.InsertInFullTextTable(new CommandParameter("Id", ftsdate.Id),
                        new CommandParameter("OrganizationId", ftsdate.OrganizationId),
                        new CommandParameter("Updated", ftsdate.Updated),
                        new CommandParameter("Date", ftsdate.Date),
                        new CommandParameter("Type", (int)ftsdate.Type),
                        new CommandParameter("SearchText", ftsdate.SearchText));
                }
            }
        }
    }
}
