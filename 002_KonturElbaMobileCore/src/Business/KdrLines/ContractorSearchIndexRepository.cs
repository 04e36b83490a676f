/*
 * Keeps a per-organization full-text index of contractors and answers name searches against it.
 * Both queries filter by the organization id taken from organizationContext and sort by name.
 * Every write goes through InsertFts, which stores the id, organization id, short name and a
 * search text built from the short name, INN and full name. The update paths delete rows by id
 * before reinserting, so a contractor that is now deleted or has no short name leaves the index
 * instead of staying stale. CreateIndex inserts without deleting anything first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage.FullText;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class ContractorSearchIndexRepository : IFtsIndex
    {
        private readonly FullTextSearchStore<ContractorFTSIndex> contractorFTSIndex;
        private readonly IOrganizationContext organizationContext;

        public ContractorSearchIndexRepository(FullTextSearchStore<ContractorFTSIndex> contractorFTSIndex, IOrganizationContext organizationContext)
        {
            this.contractorFTSIndex = contractorFTSIndex;
            this.organizationContext = organizationContext;
        }

        public IEnumerable<ContractorFTSIndex> GetList(string searchText)
        {
            // A filled search text sends -1 as the limit and an empty one sends 100. Both calls
            // are scoped to the current organization id and ordered by Name ascending.
            var searchTextFiled = StringHelpers.IsFilled(searchText);
            var indexes = contractorFTSIndex.FindItemsByFulltext(searchText, "Name ASC",
                searchTextFiled ? -1 : 100, new CommandParameter(nameof(ContractorFTSIndex.OrganizationId),
                organizationContext.GetOrDefault()));
            // ToArray runs the store query here, so callers get a finished array rather than a
            // deferred sequence.
            return indexes.ToArray();
        }

        public IEnumerable<Guid> GetContractorIds(int offset, int count, string searchText)
        {
            // Unlike GetList, the text is lowercased with the invariant culture before searching,
            // and a null searchText throws NullReferenceException here. Offset and count page the
            // list of ids.
            var contractorIds = contractorFTSIndex.FindIdsByFulltext(searchText.ToLowerInvariant(), "Name ASC",
                offset, count, new CommandParameter(nameof(ContractorFTSIndex.OrganizationId),
                organizationContext.GetOrDefault()));
            return contractorIds;
        }

        public void CreateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            // This only inserts, so it suits an index with no rows yet for these contractors; use
            // UpdateIndex when rows may already exist.
            InsertFts(changedDataAdaptedToFts);
        }

        public void UpdateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            // Rows are deleted for every contractor in the batch, including deleted ones.
            // InsertFts then skips deleted and nameless contractors. For example, a contractor
            // marked Deleted loses its row and gets none back.
            foreach (var contractor in changedDataAdaptedToFts.Contractors.Values)
            {
                contractorFTSIndex.Delete(contractor.Id);
            }
            InsertFts(changedDataAdaptedToFts);
        }

        public bool HaveIndex()
        {
            return contractorFTSIndex.HaveAny();
        }

        public void UpdateIndex(DomainModel.Contractors.Contractor contractor)
        {
            // A null contractor is ignored, and the existing index is left untouched.
            if (contractor == null)
            {
                return;
            }
            contractorFTSIndex.Delete(contractor.Id);
            InsertFts(contractor);
        }

        private void InsertFts(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            foreach (var contractor in changedDataAdaptedToFts.Contractors.Values)
            {
                InsertFts(contractor);
            }
        }

        private void InsertFts(DomainModel.Contractors.Contractor contractor)
        {
            // Deleted contractors are never written, which is how the update paths drop them from
            // the index.
            if (contractor == null || contractor.Deleted)
            {
                return;
            }

            var shortName = contractor.GetShortName();
            // A contractor without a short name gets no row, because Name would be empty.
            if (StringHelpers.IsFilled(shortName))
            {
                contractorFTSIndex.InsertInFullTextTable(
                    new CommandParameter(nameof(ContractorFTSIndex.Id), contractor.Id),
                    new CommandParameter(nameof(ContractorFTSIndex.OrganizationId), contractor.OrganizationId),
                    new CommandParameter(nameof(ContractorFTSIndex.Name), shortName),
                    new CommandParameter(nameof(ContractorFTSIndex.SearchText),
                        StringHelpers.GetFormattedSearchText(GetSearchText(contractor, shortName))));
            }
        }

        private static string GetSearchText(DomainModel.Contractors.Contractor contractor, string shortName)
        {
            // The short name, INN and full name are passed in that order. The combined string is
            // formatted again by GetFormattedSearchText before it is stored.
            return FTSHelpers.GetValidSearchStringFromArray(new[]
            {
                shortName,
                contractor.Inn,
                contractor.Name
            });
        }

        public void DeleteIndex(Guid contractorId)
        {
            contractorFTSIndex.Delete(contractorId);
        }
    }
}
