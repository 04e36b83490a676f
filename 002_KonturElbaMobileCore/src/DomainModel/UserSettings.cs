/*
 * Stores per-user settings on the device in the UsersSettings table, keyed by UserId. The names of
 * banks whose integration ended are kept as a JSON string behind an ignored array property.
 */
using System;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    /// <summary>
    /// Тут сохраняются пользовательские настройки, хранимые на девайсе
    /// </summary>
    [Table("UsersSettings")]
    public class UserSettings : Entity, IUpdateTableSchemeWithoutRecreate
    {
        public Guid UserId { get; set; }

        public MobileTwoFactorAuthenticationType TwoFactorAuthenticationType { get; set; }

        public bool IsBankIntegrationWarningVisible { get; set; }

        [Ignore]
        public string[] IntegrationTerminatedBanksNames
        {
            // Reading has a side effect: a null or empty backing string is first replaced by the
            // JSON of an empty array, so the getter returns an empty array, not null. That change
            // is stored only when the entity is saved.
            get
            {
                if (string.IsNullOrEmpty(IntegrationTerminatedBanksNamesValue))
                    IntegrationTerminatedBanksNamesValue = JsonSerializer.SerializeToString(new string[0]);

                return JsonSerializer.Deserialize<string[]>(IntegrationTerminatedBanksNamesValue);
            }
            set
            {
                IntegrationTerminatedBanksNamesValue = JsonSerializer.SerializeToString(value);
            }
        }

        public string IntegrationTerminatedBanksNamesValue { get; set; }

        public string ChatUserName { get; set; }
    }
}
