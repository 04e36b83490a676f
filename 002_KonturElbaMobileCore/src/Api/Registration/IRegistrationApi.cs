/*
 * Registers a user, or a demo user with data for a given legal form. Both calls return an
 * AuthenticationContext from the application state namespace.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Registration;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Api.Registration
{
    public interface IRegistrationApi
    {
        Task<AuthenticationContext> RegisterUser(MobileRegisterRequest request);

        Task<AuthenticationContext> RegisterDemoUserWithData(MobileLegalFormType legalForm);
    }
}
