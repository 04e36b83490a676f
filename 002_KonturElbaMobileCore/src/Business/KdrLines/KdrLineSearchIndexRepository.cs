/*
 * Maintains a full-text search table of KdrLine rows: each row stores id, organization, creation
 * time and date, plus a search text built from the line's fields, its contractor's names and the
 * numbers of bill documents linked through PaymentBillRelation. Searches are limited to the
 * current organization and ordered by Date then Created, newest first. CreateIndex inserts rows
 * for a batch directly when the batch brings contractors, and otherwise goes through UpdateIndex.
 * UpdateIndex adds every line whose contractor changed, reloads lines and contractors from storage
 * in chunks, then deletes and re-inserts each line's row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Profiler;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.FullText;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineSearchIndexRepository : IFtsIndex
    {
        public KdrLineSearchIndexRepository(FullTextSearchStore<KdrLineFTSIndex> kdrLineFTS,
            IOrganizationScope organizationScope, IOrganizationContext organizationContext, IProfiler profiler)
        {
            this.kdrLineFTS = kdrLineFTS;
            this.organizationScope = organizationScope;
            this.organizationContext = organizationContext;
            this.profiler = profiler;
        }

        public IEnumerable<Guid> GetKdrLineIds(int offset, int count, string searchText)
        {
            // The query text is lowercased before matching; offset and count page through the
            // ordered results.
            return kdrLineFTS.FindIdsByFulltext(searchText.ToLowerInvariant(), "Date DESC,Created DESC", offset, count,
                new CommandParameter("OrganizationId", organizationContext.GetOrDefault()));
        }

        public void CreateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            // Without contractors in the batch, the lines would be indexed with no contractor
            // names, so UpdateIndex reloads their contractors from storage and replaces any
            // existing rows.
            if (changedDataAdaptedToFts.Contractors.IsEmpty())
            {
                UpdateIndex(changedDataAdaptedToFts);
                return;
            }

            // This path only inserts; it deletes no earlier rows for these lines.
            InsertFts(GetIndexData(changedDataAdaptedToFts));
        }

        public void UpdateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            foreach (var changedData in CreateUpdateIndexMap(changedDataAdaptedToFts))
            {
                // Deleting before inserting leaves one row per line instead of stacking a new row
                // on the old one.
                foreach (var kdrLine in changedData.KdrLines)
                    kdrLineFTS.Delete(kdrLine.Id);
                InsertFts(GetIndexData(changedData));
            }
        }

        public bool HaveIndex()
        {
            return kdrLineFTS.HaveAny();
        }

        private IEnumerable<KdrLineFTSIndex> GetIndexData(
            ChangedDataAdaptedToFTS changedDataAdaptedToFTS)
        {
            // All bill relations of the organization are read once per call and filtered per line;
            // with none, documents stay null and no bill numbers enter the search text.
            var billIds = organizationScope.Select<PaymentBillRelation>().ToArray();
            KdrLineFTSIndex[] kdrs;
            using (profiler.Step("GetKdrLinesList"))
            {
                // A contractor's names are used only if the batch's Contractors dictionary holds
                // the line's ContractorId; otherwise empty strings take their place.
                kdrs = changedDataAdaptedToFTS.KdrLines
                    .Select(kdrLine => new KdrLineFTSIndex
                        {
                            Id = kdrLine.Id,
                            OrganizationId = kdrLine.OrganizationId,
                            Created = kdrLine.Created,
                            Date = kdrLine.Date,
                            SearchText = GetSearchText(kdrLine,
                                kdrLine.ContractorId != null &&
                                changedDataAdaptedToFTS.Contractors.ContainsKey((Guid) kdrLine.ContractorId)
                                    ? changedDataAdaptedToFTS.Contractors[(Guid) kdrLine.ContractorId]
                                    : null, billIds.Length == 0 ? null : organizationScope.SelectByIdArray<Document>
                                    (billIds.Where(x => x.PaymentId == kdrLine.Id).Select(x => x.BillId).ToArray()))
                                .GetFormattedSearchText()
                        })
                    .ToArray();
            }

            return kdrs;
        }

        private IEnumerable<ChangedDataAdaptedToFTS> CreateUpdateIndexMap(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            // Contractors may be null here; the keys are cast to Guid? so they compare directly
            // with KdrLine.ContractorId.
            var contarctorIds = changedDataAdaptedToFts.Contractors.EmptyIfNull().Select(x => (Guid?)x.Key).ToArray();

            var newKdrLines = contarctorIds.Any()
                ? SelectKdrLineByContractorId(contarctorIds)
                : Enumerable.Empty<KdrLine>();

            // Lines changed directly and lines belonging to changed contractors are merged and
            // de-duplicated, so a line in both sets is indexed once.
            var fullChangedEntities = changedDataAdaptedToFts.KdrLines
                .Select(x => x.Id)
                .Concat(newKdrLines.Select(x => x.Id))
                .Distinct()
                .ToArray()
                .SplitToArrays();
            // Iteration is lazy: each chunk is loaded only when UpdateIndex asks for it, so one
            // chunk's deletes and inserts finish before the next chunk is read.
            foreach (var fullChangedEntitiesPartOfGuids in fullChangedEntities)
            {
                using (profiler.Step("GetKdrLinesList"))
                {
                    var kdrLines = organizationScope.SelectByIdArray<KdrLine>(fullChangedEntitiesPartOfGuids.ToArray());

                    // Only contractors referenced by this chunk's lines are loaded, keyed by Id
                    // for lookup in GetIndexData.
                    var contractors = organizationScope.SelectByIdArray<Contractor>(kdrLines
                        .Where(x => x.ContractorId.HasValue)
                        .Select(x => x.ContractorId.GetValueOrDie()).Distinct().ToArray());

                    yield return new ChangedDataAdaptedToFTS
                    {
                        Contractors = contractors.ToDictionary(x => x.Id),
                        KdrLines = kdrLines
                    };
                }
            }
        }

        private KdrLine[] SelectKdrLineByContractorId(Guid?[] guids)
        {
            var result = new List<KdrLine>();
            // Ids are grouped by index / 50 into batches of at most 50; for example, 120 ids
            // become batches of 50, 50 and 20.
            foreach (var partOfGuids in guids.Select((s, i) => new
                {
                    Value = s,
                    Index = i
                })
                .GroupBy(x => x.Index / 50)
                .Select(grp => grp.Select(x => x.Value).ToArray()))
            {
                if (partOfGuids.Any())
                {
                    // Lines without a contractor are excluded; matches from all batches are
                    // appended into one result.
                    result.AddRange(organizationScope.Select<KdrLine>().Where(x =>
                        x.ContractorId != default(Guid?) &&
                        partOfGuids.Contains(x.ContractorId)).ToArray());
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// The date appears in two formats so either spelling finds the line; spaces and
        /// non-breaking spaces are stripped from the formatted sum so the amount is one unbroken
        /// token.
        /// </summary>
        private static string GetSearchText(KdrLine kdrLine, Contractor contractor, Document[] documents)
        {
            return FTSHelpers.GetValidSearchStringFromArray(
                kdrLine.OtherTypeContractorName,
                kdrLine.DocumentNumber,
                kdrLine.Date.GetDDMMYYYY(),
                kdrLine.Date.GetDMMMMYYYY(),
                kdrLine.Description,
                kdrLine.OperationTypeDescription,
                MoneyHelpers.FormatMoneyWithCoopeks(kdrLine.Sum).Replace(" ", "").RemoveNonBreakSpaces(),
                contractor != null ? contractor.Name : "",
                contractor != null ? contractor.GetShortName() : "",
                documents != null
                    ? string.Join(" ", documents.Select(doc => doc.Number).ToArray())
                    : "");
        }

        /// <summary>
        /// One insert runs per row, and each parameter name matches a column of the full-text
        /// table.
        /// </summary>
        private void InsertFts(IEnumerable<KdrLineFTSIndex> data)
        {
            using (profiler.Step("IndexKdrLines"))
            {
                foreach (var kdrLineFtsIndex in data)
                {
                    kdrLineFTS.InsertInFullTextTable(
                        new CommandParameter("Id", kdrLineFtsIndex.Id),
                        new CommandParameter("OrganizationId", kdrLineFtsIndex.OrganizationId),
                        new CommandParameter("Created", kdrLineFtsIndex.Created),
                        new CommandParameter("Date", kdrLineFtsIndex.Date),
                        new CommandParameter("SearchText", kdrLineFtsIndex.SearchText));
                }
            }
        }

        private readonly FullTextSearchStore<KdrLineFTSIndex> kdrLineFTS;
        private readonly IOrganizationScope organizationScope;
        private readonly IOrganizationContext organizationContext;
        private readonly IProfiler profiler;
    }
}
