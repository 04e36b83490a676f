/*
 * Stores per-organization badge counts under the counter type's name in the organization key-value
 * storage and notifies listeners after each save. Reads fall back to zero, and the incoming
 * counter is forced to zero when the current organization hides tasks. The all-organizations query
 * reads the database table directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.Core.BadgeNotifications
{
    public class BadgeCounterRepository : IBadgeCounterRepository
    {
        private readonly IOrganizationKeyValueStorage organizationKeyValueStorage;
        private readonly IDatabase database;
        /// <summary>
        /// Lazy defers building the organization repository until the first Incoming count is read.
        /// </summary>
        private readonly Lazy<OrganizationRepository> organizationRepository;

        public event Action CounterChanged;

        public BadgeCounterRepository(IOrganizationKeyValueStorage organizationKeyValueStorage, Func<OrganizationRepository> organizationRepository, IDatabase database)
        {
            this.organizationKeyValueStorage = organizationKeyValueStorage;
            this.database = database;
            this.organizationRepository = new Lazy<OrganizationRepository>(organizationRepository);
        }

        public void Save(BadgeCounterType badgeCounterType, int count, Guid? customOrganization = null)
        {
            var key = badgeCounterType.ToString();
            organizationKeyValueStorage.Save(key, (long?)count, customOrganization);
            // Raised after every Save, even when the count is unchanged.
            CounterChanged?.Invoke();
        }

        public int GetCount(BadgeCounterType badgeCounterType, Guid? customOrganization = null)
        {
            if (badgeCounterType == BadgeCounterType.Incoming)
            {
                // Only an explicit false hides the badge. When Get returns null the comparison is
                // false, and the stored count is used.
                if (organizationRepository.Value.Get()?.ShowTasks == false)
                {
                    return 0;
                }
            }

            var key = badgeCounterType.ToString();
            return organizationKeyValueStorage.GetNullableInt(key, customOrganization) ?? 0;
        }

        public IDictionary<Guid, int> GetCountForAllOrganizations(BadgeCounterType badgeCounterType)
        {
            // Bypasses both the Incoming rule and the current organization: every
            // OrganizationStateItem row with this key becomes an entry. ToDictionary throws if two
            // rows share an organization ID.
            var key = badgeCounterType.ToString();
            return database.Select<OrganizationStateItem>()
                .Where(x => x.Key == key)
                .ToArray()
                .ToDictionary(x => x.OrganizationId, x => x.Value.CastToIntOrDefault(0));
        }
    }
}
