/*
 * Keeps in memory, per current organization, the time of the last synchronization and decides from
 * it whether a new one is due. SetSynchronized records the current time. ForceSynchronzation
 * backdates the entry so the next check asks for a sync. NeedToSynchronize compares the stored
 * time against a five-minute window.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;

namespace Kontur.Elba.Mobile.Core.Synchronization
{
    public class SynchronizationTimestamp
    {
        /// <summary>
        /// Entries are keyed by organization and live only as long as this instance.
        /// </summary>
        private readonly Dictionary<string, DateTime> lastUpdateTimes;
        private readonly IOrganizationContext organizationContext;
        private readonly ILog log;

        public SynchronizationTimestamp(IOrganizationContext organizationContext, ILog log)
        {
            this.organizationContext = organizationContext;
            this.log = log;
            lastUpdateTimes = new Dictionary<string, DateTime>();
        }

        public void ForceSynchronzation()
        {
            // Sets the entry to 30 days before today, well past the five-minute window, so
            // NeedToSynchronize then returns true.
            lastUpdateTimes[Key] = DateTimeHelpers.Today.AddDays(-30);
        }

        public void SetSynchronized()
        {
            lastUpdateTimes[Key] = DateTimeHelpers.Now;
        }

        public DateTime? GetLastUpdateTime()
        {
            // Any exception while building the key or reading the entry is logged and treated as
            // no timestamp, which makes NeedToSynchronize return true.
            try
            {
                DateTime lastUpdateTime;
                if (lastUpdateTimes.TryGetValue(Key, out lastUpdateTime))
                    return lastUpdateTime;
            }
            catch (Exception ex)
            {
                log.Error("SynchronizationTimestamp.GetLastUpdateTime() error", ex);
            }

            return null;
        }

        /// <summary>
        /// The key is rebuilt on each access from the current organization, so switching
        /// organizations reads and writes a separate entry.
        /// </summary>
        private string Key => $"SynchronizationTimestamp_{organizationContext.Require()}";
    }

    public static class SynchronizationTimestampExtensions
    {
        public static bool NeedToSynchronize(this SynchronizationTimestamp synchronizationTimestamp)
        {
            var lastUpdateTime = synchronizationTimestamp.GetLastUpdateTime();
            // A sync is due when no time is stored or more than five minutes have passed. For
            // example, after SetSynchronized at 10:00 this returns false at 10:04 and true at
            // 10:06.
            return lastUpdateTime == null || DateTimeHelpers.Now - lastUpdateTime > TimeSpan.FromMinutes(5);
        }
    }
}
