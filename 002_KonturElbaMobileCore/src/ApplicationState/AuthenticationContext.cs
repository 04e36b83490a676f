/*
 * Holds the identities and remember token of one signed-in session. All values are set in the
 * constructor and have private setters.
 */
using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    public class AuthenticationContext
    {
        public Guid AbonentId { get; private set; }
        public Guid OrganizationId { get; private set; }
        public Guid UserId { get; private set; }
        public RememberToken RememberToken { get; private set; }
        public MobileUserType UserType { get; private set; }

        /// <summary>
        /// Three Guid parameters come in a row, so swapping the abonent, organization and user IDs
        /// still compiles.
        /// </summary>
        public AuthenticationContext(Guid abonentId, Guid organizationId, Guid userId, RememberToken rememberToken, MobileUserType userType)
        {
            UserId = userId;
            AbonentId = abonentId;
            OrganizationId = organizationId;
            RememberToken = rememberToken;
            UserType = userType;
        }
    }
}
