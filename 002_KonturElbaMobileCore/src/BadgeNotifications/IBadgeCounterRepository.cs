/*
 * Stores badge counts by counter type, optionally for a given organization id.
 * GetCountForAllOrganizations returns one type's count for every organization, and CounterChanged
 * lets listeners refresh after each save.
 */
using System;
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.BadgeNotifications
{
    public interface IBadgeCounterRepository
    {
        /// <summary>
        /// Raised after every save.
        /// </summary>
        event Action CounterChanged;

        void Save(BadgeCounterType badgeCounterType, int count, Guid? customOrganization = null);
        int GetCount(BadgeCounterType badgeCounterType, Guid? customOrganization = null);
        IDictionary<Guid, int> GetCountForAllOrganizations(BadgeCounterType badgeCounterType);
    }
}
