/*
 * Both overloads report whether the user type, read from an abonent context or from an
 * authentication context, equals MobileUserType.Administrator; any other type gives false.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
    public static class ContextHelpers
    {
        public static bool IsManager(this IAbonentContext abonentContext)
        {
            return abonentContext.GetUserType() == MobileUserType.Administrator;
        }

        public static bool IsManager(this AuthenticationContext authenticationContext)
        {
            return authenticationContext.UserType == MobileUserType.Administrator;
        }
    }
}
