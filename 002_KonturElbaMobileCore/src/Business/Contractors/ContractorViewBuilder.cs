/*
 * Supplies pages of contractor rows for the list screen. A page holds the contractors of the
 * selected group, all contractors, or the ids matched by a text search. Group paging runs raw SQL
 * over the contractor and group-mapping tables to get one ordered page of ids, then loads those
 * contractors through organizationScope. The other paths page with LINQ or with the search index.
 * Every path ends in BuildViews, which wraps each contractor with its name and the search words to
 * highlight. The list view model sets Group before it reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Helpers;
using GroupType = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileGroupType;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class ContractorViewBuilder : IListSourceProvider<ContractorViewData>
    {
        private readonly IOrganizationScope organizationScope;
        private readonly ContractorSearchIndexRepository documentSearchIndexRepository;
        private readonly IOrganizationContext organizationContext;
        private readonly ISQLite sqLiteDatabase;

        /// <summary>
        /// Current group filter. A null Id means no group filter, Guid.Empty means contractors
        /// without a group, and any other id means that group. The constructor starts with null.
        /// </summary>
        public ContractorGroupItem Group { get; set; }

        public ContractorViewBuilder(IOrganizationScope organizationScope,
            ContractorSearchIndexRepository documentSearchIndexRepository,
            IOrganizationContext organizationContext, ISQLite sqLiteDatabase)
        {
            this.organizationScope = organizationScope;
            this.documentSearchIndexRepository = documentSearchIndexRepository;
            this.organizationContext = organizationContext;
            this.sqLiteDatabase = sqLiteDatabase;
            Group = new ContractorGroupItem(null, "Все группы");
        }

        public IEnumerable<ContractorViewData> GetItems(int skip, int take)
        {
            return GetItems(skip, take, true);
        }

        /// <summary>
        /// The group path is taken only when useFilter is set, a group id is chosen and an
        /// organization is current. Otherwise all contractors in scope are paged by ShortName.
        /// </summary>
        IEnumerable<ContractorViewData> GetItems(int skip, int take, bool useFilter)
        {
            var curOrg = organizationContext.GetOrDefault();

            if (useFilter && Group.Id.HasValue && curOrg.HasValue)
            {
                Guid[] contractorIds;
                var groupid = Group.Id;

                // Guid.Empty stands for ungrouped contractors. SQL matches them as mapping rows
                // whose GroupId is NULL, not by comparing ids.
                if (groupid == Guid.Empty)
                {
                    // The ? parameters bind by position: organization, then take as LIMIT, then
                    // skip as OFFSET. For example, skip 40 and take 20 return rows 41-60 by
                    // ShortName. The group type goes into the SQL text as its integer value.
                    contractorIds = sqLiteDatabase
                        .Query<ObjectId>(
                            "SELECT CONT.Id as ItemId " +
                            $" FROM {TableHelpers.GetTableName<Contractor>()} CONT " +
                            $" INNER JOIN {TableHelpers.GetTableName<GroupMapping>()} GRP ON CONT.Id=GRP.EntityId " +
                            $" WHERE GRP.Type={(int)GroupType.Contractors} " +
                            " AND GRP.GroupId IS NULL " +
                            " AND GRP.OrganizationId = ? " +
                            " ORDER BY CONT.ShortName " +
                            " LIMIT ? " +
                            " OFFSET ?", curOrg.Value, take, skip)
                        .Select(x => x.ItemId)
                        .ToArray();
                }
                else
                {
                    // Same query for a real group, with the group id bound as the first parameter.
                    contractorIds = sqLiteDatabase
                        .Query<ObjectId>(
                            "SELECT CONT.Id as ItemId " +
                            $" FROM {TableHelpers.GetTableName<Contractor>()} CONT " +
                            $" INNER JOIN {TableHelpers.GetTableName<GroupMapping>()} GRP ON CONT.Id=GRP.EntityId " +
                            $" WHERE GRP.Type={(int)GroupType.Contractors} " +
                            " AND GRP.GroupId = ? " +
                            " AND GRP.OrganizationId = ? " +
                            " ORDER BY CONT.ShortName " +
                            " LIMIT ? " +
                            " OFFSET ?", groupid, curOrg.Value, take, skip)
                        .Select(x => x.ItemId)
                        .ToArray();
                }

                // This second query does not keep the SQL ordering, so results are put back in
                // the order of the id page.
                var result = organizationScope.Select<Contractor>()
                    .Where(x => contractorIds.Contains(x.Id))
                    .ToArray()
                    .OrderBy(x => Array.IndexOf(contractorIds, x.Id))
                    .ToArray();

                return BuildViews(result);
            }

            var contractors = organizationScope.Select<Contractor>()
                .OrderBy(x => x.ShortName)
                .Skip(skip)
                .Take(take)
                .ToArray();

            return BuildViews(contractors);
        }

        /// <summary>
        /// Row type for the id queries. The SQL aliases the column as ItemId so that it maps onto
        /// this property.
        /// </summary>
        class ObjectId
        {
            public Guid ItemId { get; set; }
        }

        /// <summary>
        /// An empty or null search ignores both the text and the Group filter, because useFilter is
        /// passed as false. Otherwise the search index supplies the page of ids for skip and take.
        /// </summary>
        public IEnumerable<ContractorViewData> GetFilteredByTextItems(int skip, int take, string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return GetItems(skip, take, false);

            var contractorIds = documentSearchIndexRepository.GetContractorIds(skip, take, searchText);

            var contractors = organizationScope.Select<Contractor>()
                .Where(x => contractorIds.Contains(x.Id))
                .ToArray();

            return BuildViews(contractors, searchText);
        }

        /// <summary>
        /// Returns a deferred Select, so the view objects are built only when the caller enumerates
        /// them. HighlightedText lower-cases the search, turns ё into е, collapses double spaces
        /// once and drops asterisks. It then splits on space, hyphen and underscore, e.g.
        /// "Ёлка-Сервис*" gives ["елка", "сервис"].
        /// </summary>
        IEnumerable<ContractorViewData> BuildViews(Contractor[] contractors, string searchText = null)
        {
            return contractors.Select(x => new ContractorViewData
                {
                    Contractor = x,
                    ContractorName = x.ShortName,
                    HighlightedText = searchText.TrimSafe().ToLowerInvariant().Replace("ё", "е").Replace("  ", " ").Replace("*", "").Split(new[] { ' ', '-', '_' }),
                });
        }
    }
}
