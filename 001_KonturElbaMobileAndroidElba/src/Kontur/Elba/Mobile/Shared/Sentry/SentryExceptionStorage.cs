/*
 * Keeps Sentry packets in a file key-value store as one wrapper object saved under a single fixed
 * key. Save and Delete each load the whole array, change it, and write it all back, while GetAll
 * only reads it. All three run under one lock so that these load-change-write cycles on the same
 * instance cannot overlap.
 */
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Shared.Sentry
{
    public class SentryExceptionStorage
    {
        public SentryExceptionStorage(IFileKeyValueStorage fileKeyValueStorage)
        {
            this.fileKeyValueStorage = fileKeyValueStorage;
        }

        /// <summary>
        /// Appends without checking for duplicates, and rewrites the whole stored array on every
        /// call.
        /// </summary>
        public void Save(SentryStructures.JsonPacket jsonPacket)
        {
            lock (globalLock)
            {
                var savedExceptions = GetSentrySavedExceptions();
                savedExceptions.Packets = savedExceptions.Packets.Concat(new[] {jsonPacket}).ToArray();
                fileKeyValueStorage.Save(sentrySavedExceptionsKey, savedExceptions);
            }
        }

        public IEnumerable<SentryStructures.JsonPacket> GetAll()
        {
            lock (globalLock)
            {
                // Does the same null handling as GetSentrySavedExceptions, so a missing key or
                // null Packets gives an empty sequence.
                var sentrySavedExceptions = fileKeyValueStorage.GetOrNull<SentrySavedExceptions>(sentrySavedExceptionsKey) ?? new SentrySavedExceptions();
                return sentrySavedExceptions.Packets ?? new SentryStructures.JsonPacket[] { };
            }
        }

        public void Delete(SentryStructures.JsonPacket packet)
        {
            lock (globalLock)
            {
                var sentrySavedExceptions = GetSentrySavedExceptions();

                // Matches on EventID with an ordinal string comparison, where two null IDs count
                // as equal.
                var foundPacket = sentrySavedExceptions.Packets.FirstOrDefault(x => string.Equals(x.EventID, packet.EventID));
                sentrySavedExceptions.Packets = sentrySavedExceptions.Packets.Except(foundPacket).ToArray();
                fileKeyValueStorage.Save(sentrySavedExceptionsKey, sentrySavedExceptions);
            }
        }

        /// <summary>
        /// Callers must hold globalLock, and Packets is never null on return.
        /// </summary>
        private SentrySavedExceptions GetSentrySavedExceptions()
        {
            var sentrySavedExceptions = fileKeyValueStorage.GetOrNull<SentrySavedExceptions>(sentrySavedExceptionsKey) ?? new SentrySavedExceptions();
            if (sentrySavedExceptions.Packets == null)
                sentrySavedExceptions.Packets = new SentryStructures.JsonPacket[] { };
            return sentrySavedExceptions;
        }

        private class SentrySavedExceptions
        {
            // ReSharper disable once UnusedAutoPropertyAccessor.Local
            public SentryStructures.JsonPacket[] Packets { get; set; }
        }

        private const string sentrySavedExceptionsKey = "SentrySavedExceptions";
        /// <summary>
        /// The lock belongs to this instance, so separate instances over the same store do not
        /// block each other.
        /// </summary>
        private readonly object globalLock = new object();
        private readonly IFileKeyValueStorage fileKeyValueStorage;
    }
}
