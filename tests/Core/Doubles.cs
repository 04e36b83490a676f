/*
 * Test doubles stand in for the core's collaborators, so core classes can run without a device or
 * a backend. The organization and the platform are fixed when the double is built, and key-value
 * storage lives in a dictionary. Logging and synchronization do nothing. Each double holds only
 * what its constructor or its calls gave it, so one instance per test keeps tests apart. The sync
 * double hands back tasks that are already complete, so code that awaits a pull or a wait goes on
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core;
using Kontur.Elba.Mobile.Core.Api.Updates;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging;

namespace Tests.Core
{
    /// <summary>
    /// The current organization, fixed for a test.
    /// </summary>
    public class FixedOrganizationContext : IOrganizationContext
    {
        /// <summary>
        /// May be null. GetOrDefault then returns null as it is.
        /// </summary>
        private readonly Guid? organizationId;

        public FixedOrganizationContext(Guid? organizationId)
        {
            this.organizationId = organizationId;
        }

        public Guid? GetOrDefault() => organizationId;
    }

    /// <summary>
    /// Key-value storage of the installation, kept in a dictionary.
    /// </summary>
    public class DictionaryKeyValueStorage : IApplicationKeyValueStorage
    {
        /// <summary>
        /// Keys use the default string comparer, so they are case-sensitive, and each key holds one
        /// value.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// The indexer overwrites an earlier value for the key instead of throwing as
        /// Dictionary.Add would.
        /// </summary>
        public void Save(string key, string value) => values[key] = value;

        public bool TryGet(string key, out string value) => values.TryGetValue(key, out value);

        /// <summary>
        /// Removing a key that was never saved does nothing.
        /// </summary>
        public void Delete(string key) => values.Remove(key);
    }

    public class IgnoringLogInformationService : ILogInformationService
    {
        public void SendInfo(MobileInformationEventType eventType)
        {
        }
    }

    public class FixedPlatformDetector : ICurrentPlatformDetector
    {
        private readonly MobilePlatform platform;

        public FixedPlatformDetector(MobilePlatform platform)
        {
            this.platform = platform;
        }

        public MobilePlatform GetPlatform() => platform;
    }

    /// <summary>
    /// The sync queue of a test: what is pushed is dropped.
    /// </summary>
    public class IgnoringServer : IServer
    {
        public void Push(ISynchronizationCommand command)
        {
        }

        /// <summary>
        /// The progress publisher is never used, so no progress is ever reported.
        /// </summary>
        public Task Pull(ProgressPublisher progress = null) => Task.CompletedTask;

        /// <summary>
        /// Completes even when the token is already cancelled, because the token is never read.
        /// </summary>
        public Task WaitForCompletion(ISynchronizationCommand command, CancellationToken cancelation) => Task.CompletedTask;

        public Task WaitPullEnds() => Task.CompletedTask;
    }
}
