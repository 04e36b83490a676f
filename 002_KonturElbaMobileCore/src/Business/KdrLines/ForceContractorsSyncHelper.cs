/*
 * Keeps a per-organization flag recording that unknown contractors were met in KdrLines and forces
 * a synchronization when it is raised. Raising the flag saves true, forces synchronization through
 * the shared timestamp and logs a warning; reading it returns the stored value and clears it.
 */
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.Synchronization;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class ForceContractorsSyncHelper
    {
        private const string UnknownContractorsFound = "unknownContractorsFound";
        private readonly SynchronizationTimestamp synchronizationTimestamp;
        private readonly ILog log;
        private readonly IOrganizationKeyValueStorage organizationKeyValueStorage;

        public ForceContractorsSyncHelper(SynchronizationTimestamp synchronizationTimestamp,
            ILog log, IOrganizationKeyValueStorage organizationKeyValueStorage)
        {
            this.synchronizationTimestamp = synchronizationTimestamp;
            this.log = log;
            this.organizationKeyValueStorage = organizationKeyValueStorage;
        }
        public bool GetUnknownContractorsFoundAndReset()
        {
            // A missing key reads as false.
            var unknownContractorsWereFound = organizationKeyValueStorage.GetBoolOrFalse(UnknownContractorsFound);
            // The flag is written back as false even when it already was false, so a raise is
            // reported once until it is set again.
            organizationKeyValueStorage.Save(UnknownContractorsFound, false);
            return unknownContractorsWereFound;
        }
        public void SetGetUnknownContractorsFound()
        {
            organizationKeyValueStorage.Save(UnknownContractorsFound, true);
            synchronizationTimestamp.ForceSynchronzation();
            log.Warning("unknown contractors in KdrLines. Force contractors synchronzation");
        }
    }
}
