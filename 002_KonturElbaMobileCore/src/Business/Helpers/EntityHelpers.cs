/*
 * Merges entities passed in by the caller with those stored for the organization into one
 * dictionary keyed by Id. Passed-in entities take precedence, and stored ones only fill Ids not
 * already present.
 */
using Kontur.Elba.Mobile.Core.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
    public static class EntityHelpers
    {
        public static Dictionary<Guid, TEntity> GetDictionaryFromBaseByIdAndRealDatas<TEntity>(IOrganizationScope organizationScope, IEnumerable<TEntity> data)
            where TEntity : OrganizationEntity, new()
        {
            var valuesDictonary = new Dictionary<Guid, TEntity>();
            foreach (var parameter in data)
            {
                // Add throws on a repeated Id, so data must hold distinct Ids.
                valuesDictonary.Add(parameter.Id, parameter);
            }

            var entityKeyIdsCollection = valuesDictonary.Keys;
            // ToArray finishes reading the keys before the next loop adds to them.
            var ids = organizationScope.Select<TEntity>().Where(x => !entityKeyIdsCollection.Contains(x.Id)).ToArray();

            foreach (var parameter in ids)
            {
                valuesDictonary.Add(parameter.Id, parameter);
            }

            return valuesDictonary;
        }
    }
}
