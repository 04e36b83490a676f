/*
 * Reads and writes the UserSettings row of the signed-in user, taking the user id from
 * PersistentAuthenticationContext. Most members first fetch that context and throw
 * OperationCanceledException when none is stored. Rows are looked up by UserId and written with
 * database.Save. UpdateNotificationFactorIfNeed may also rewrite the stored context, and
 * DisableCurrentTwoFactorAuthentication calls the push notifications API before changing the local
 * row.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    public class UserSettingsRepository
    {
        private readonly IDatabase database;
        private readonly PersistentAuthenticationContext persistentAuthenticationContext;
        private readonly IPushNotificationsApi pushNotificationsApi;

        public UserSettingsRepository(IDatabase database, PersistentAuthenticationContext persistentAuthenticationContext, IPushNotificationsApi pushNotificationsApi)
        {
            this.database = database;
            this.persistentAuthenticationContext = persistentAuthenticationContext;
            this.pushNotificationsApi = pushNotificationsApi;
        }

        /// <summary>
        /// Each get and set reads the row again, and the setter writes the whole row back with the
        /// new list.
        /// </summary>
        public string[] IntegrationTerminatedBanksNames
        {
            get
            {
                var userSettings = GetSettings();
                return userSettings.IntegrationTerminatedBanksNames;
            }
            set
            {
                var userSettings = GetSettings();
                userSettings.IntegrationTerminatedBanksNames = value;
                database.Save(userSettings);
            }
        }

        /// <summary>
        /// First points the stored context at userId if it names another user. It then creates the
        /// row for that user, or updates its factor; nothing is saved when the factor is unchanged.
        /// </summary>
        public void UpdateNotificationFactorIfNeed(
            Guid userId, 
            MobileTwoFactorAuthenticationType authenticationFactor)
        {
            var authenticationContext = GetAuthenticationContext();
            UpdateAuthenticationContextIfNeed(authenticationContext, userId);
            var userSettings = GetSettings(userId);
            if (userSettings == null)
            {
                userSettings = new UserSettings
                {
                    UserId = userId,
                    TwoFactorAuthenticationType = authenticationFactor
                };
                database.Save(userSettings);
            }
            else if (userSettings.TwoFactorAuthenticationType != authenticationFactor)
            {
                userSettings.TwoFactorAuthenticationType = authenticationFactor;
                database.Save(userSettings);
            }
        }

        public void SaveOrUpdateSettings(UserSettings settings)
        {
            var authenticationContext = GetAuthenticationContext();
            // When the settings belong to another user, the user id is replaced on the object
            // Clone returns, so the row is always saved under the current user.
            if (settings.UserId != authenticationContext.UserId)
            {
                settings = settings.Clone();
                settings.UserId = authenticationContext.UserId;
            }
            database.Save(settings);
        }

        public UserSettings GetSettings()
        {
            var authenticationContext = GetAuthenticationContext();
            return GetSettings(authenticationContext.UserId);
        }

        public async Task DisableCurrentTwoFactorAuthentication()
        {
            // The server call comes first, so if it throws, the local factor stays as it was.
            await pushNotificationsApi.DisableTwoFactorAuthentication();
            var userSettings = GetSettings();
            userSettings.TwoFactorAuthenticationType = MobileTwoFactorAuthenticationType.None;
            database.Save(userSettings);
        }

        /// <summary>
        /// Unlike GetSettings, these two methods return null instead of throwing when no context is
        /// stored.
        /// </summary>
        public Guid? GetUserIdOrDefault()
        {
            if(persistentAuthenticationContext.TryGet(out var context))
            {
                return context.UserId;
            }
            return null;
        }

        public Guid? GetAbonentIdOrDefault()
        {
            if (persistentAuthenticationContext.TryGet(out var context))
            {
                return context.AbonentId;
            }
            return null;
        }

        private AuthenticationContext GetAuthenticationContext()
        {
            if (!persistentAuthenticationContext.TryGet(out var authenticationContext))
                throw new OperationCanceledException("Can not get AuthenticationContext");

            return authenticationContext;
        }

        private void UpdateAuthenticationContextIfNeed(
            AuthenticationContext authenticationContext,
            Guid userId)
        {
            // The new context copies the abonent, organization, token and user type, and changes
            // only the user id. It is saved only when the id differs.
            if (authenticationContext.UserId != userId)
            {
                authenticationContext = new AuthenticationContext(
                    authenticationContext.AbonentId,
                    authenticationContext.OrganizationId,
                    userId,
                    authenticationContext.RememberToken,
                    authenticationContext.UserType);
                persistentAuthenticationContext.Save(authenticationContext);
            }
        }

        /// <summary>
        /// Returns null when the user has no row. If one user has several rows, whichever the query
        /// yields first is used.
        /// </summary>
        private UserSettings GetSettings(Guid userId)
            => database.Select<UserSettings>().Where(x => x.UserId == userId).FirstOrDefault();
    }
}
