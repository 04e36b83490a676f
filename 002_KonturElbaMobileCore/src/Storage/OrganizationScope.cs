/*
 * Limits database reads and writes to the organization returned by the organization context. Saves
 * stamp that organization onto the entity, and reads and deletes either filter on it or throw
 * ScopeViolationException for entities owned by another organization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class OrganizationScope : IOrganizationScope
    {
        private readonly IDatabase database;
        private readonly IOrganizationContext organizationContext;

        public OrganizationScope(IDatabase database, IOrganizationContext organizationContext)
        {
            this.database = database;
            this.organizationContext = organizationContext;
        }

        public void Save<T>(T data) where T : OrganizationEntity
        {
            // Any OrganizationId already on the entity is overwritten, so data is always saved
            // under the current organization.
            data.OrganizationId = organizationContext.Require();
            database.Save(data);
        }

        public void Delete<T>(T data) where T : OrganizationEntity
        {
            if (data.OrganizationId != organizationContext.Require())
                throw new ScopeViolationException();
            database.Delete(data);
        }

        public T GetByIdOrDefault<T>(Guid id) where T : OrganizationEntity, new()
        {
            var item = database.GetByIdOrDefault<T>(id);
            // A missing id gives null, while an entity owned by another organization throws rather
            // than being hidden.
            if (item != null && item.OrganizationId != organizationContext.Require())
            {
                throw new ScopeViolationException();
            }
            return item;
        }

        public ITableQuery<T> Select<T>() where T : OrganizationEntity, new()
        {
            // The id is captured in a local, so the query keeps the value read at call time.
            var organizationId = organizationContext.Require();
            return database.Select<T>().Where(x => x.OrganizationId == organizationId);
        }

        /// <summary>
        /// Loads entities by id in batches of 50 ids per query. For example, 120 ids make three
        /// queries of 50, 50 and 20. Ids that match nothing, or that belong to another
        /// organization, are left out of the result.
        /// </summary>
        public T[] SelectByIdArray<T>(Guid[] guids) where T : OrganizationEntity, new()
        {
            var result = new List<T>();

            var indexedGuids = guids.Select((s, i) => new { Value = s, Index = i });
            // Index / 50 gives the batch number, so indexes 0–49 go to batch 0, 50–99 to batch 1,
            // and so on.
            var partOfGuids = indexedGuids.GroupBy(x => x.Index / 50).Select(grp => grp.Select(x => x.Value).ToArray()).ToArray();
            
            foreach (var part in partOfGuids)
            {
                if (part.Any())
                    result.AddRange(Select<T>().Where(x => part.Contains(x.Id)).ToArray());
            }

            return result.ToArray();
        }
    }
}
