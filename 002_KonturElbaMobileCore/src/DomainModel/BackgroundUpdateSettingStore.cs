/*
 * Persists the background update mode as the enum's integer value in string form, under one fixed
 * key of the application key-value storage, and reads it back into the enum.
 */
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    public class BackgroundUpdateSettingStore
    {
        private const string BackgroundUpdateModeKey = "backgroundUpdateModeKey";
        private readonly IApplicationKeyValueStorage applicationKeyValueStorage;

        public BackgroundUpdateSettingStore(IApplicationKeyValueStorage applicationKeyValueStorage)
        {
            this.applicationKeyValueStorage = applicationKeyValueStorage;
        }

        public void SetMode(BackgroundUpdateMode mode)
        {
            applicationKeyValueStorage.Save(BackgroundUpdateModeKey, ((int)mode).ToString());
        }

        public BackgroundUpdateMode GetCurrentMode()
        {
            var storedMode = applicationKeyValueStorage.GetStringOrNull(BackgroundUpdateModeKey);
            // If nothing has been stored yet, the mode defaults to WiFi.
            if (storedMode == null) return BackgroundUpdateMode.WiFi;

            // Enum.Parse accepts the numeric string that SetMode wrote, so a mode with value 1 is
            // saved as "1" and parsed back to that same member.
            return (BackgroundUpdateMode)System.Enum.Parse(typeof(BackgroundUpdateMode), storedMode);
        }
    }
}
