/*
 * Exposes app-wide settings as properties. Each getter and setter reads or writes one fixed key in
 * the application key-value storage, so the values live in that storage rather than in fields.
 */
using System;
using Kontur.Elba.Mobile.Core.Business.Iap;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    public class ApplicationState : IApplicationState
    {
        const string timeOfLastShowingObsoleteApiVersionExceptionKey = "timeOfLastShowingObsoleteApiVersionException";
        /// <summary>
        /// Although its name has no Key suffix, this constant is the storage key for
        /// LastDeviceHardwareId, not a value.
        /// </summary>
        const string lastDeviceHardwareId = "lastDeviceHardwareId";
        const string iapApplicationStateKey = "iapApplicationState";

        readonly IApplicationKeyValueStorage applicationKeyValueStorage;

        public ApplicationState(IApplicationKeyValueStorage applicationKeyValueStorage)
        {
            this.applicationKeyValueStorage = applicationKeyValueStorage;
        }

        public DateTime? TimeOfLastShowingObsoleteApiVersionException
        {
            get => applicationKeyValueStorage.GetDateOrNull(timeOfLastShowingObsoleteApiVersionExceptionKey);
            set => applicationKeyValueStorage.Save(timeOfLastShowingObsoleteApiVersionExceptionKey, value);
        }

        public string LastDeviceHardwareId
        {
            get => applicationKeyValueStorage.GetStringOrNull(lastDeviceHardwareId);
            set => applicationKeyValueStorage.Save(lastDeviceHardwareId, value);
        }
        
        /// <summary>
        /// Unlike the typed accessors above, this one goes through the generic GetOrDefault, so the
        /// whole IapApplicationState object is read and written under one key.
        /// </summary>
        public IapApplicationState IapApplicationState
        {
            get => applicationKeyValueStorage.GetOrDefault<IapApplicationState>(iapApplicationStateKey);
            set => applicationKeyValueStorage.Save(iapApplicationStateKey, value);
        }
    }
}
