/*
 * Registers a user and turns the returned MobileSession into an AuthenticationContext. The user is
 * registered either normally from a caller-supplied request or as a demo account seeded with data
 * for a chosen legal form. Both paths post JSON to the endpoint and build the context in the same
 * way.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.AccessControl;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Registration;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Api.Registration
{
    public class RegistrationApi : IRegistrationApi
    {
        private readonly IElbaEndpoint elba;

        public RegistrationApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task<AuthenticationContext> RegisterUser(MobileRegisterRequest request)
        {
            var session =await elba
                              .PostTo("Registration/MobileRegister/Register")
                              .WithJsonBody(request)
                              .ExecuteAsync<MobileSession>();

            // The context takes the abonent, organization and user ids from the session, with
            // OrganizationId passed through GetValueOrDie. It also wraps the session's remember
            // token in a RememberToken.
            return new AuthenticationContext(session.AbonentId, session.OrganizationId.GetValueOrDie(), session.UserId, new RememberToken(session.RememberToken), MobileUserType.Standard) ;
        }
        
        public async Task<AuthenticationContext> RegisterDemoUserWithData(MobileLegalFormType legalForm)
        {
            // The request is only built here; nothing is sent until ExecuteAsync is awaited below.
            var request = elba
                .PostTo("Registration/MobileRegisterDemo/RegisterWithDemoData")
                .WithJsonBody(new MobileRegisterDemoRequest {LegalForm = legalForm});

            var session = await request.ExecuteAsync<MobileSession>();

            // The user type is Standard, the same as for a normal registration.
            return new AuthenticationContext(session.AbonentId, session.OrganizationId.GetValueOrDie(), session.UserId, new RememberToken(session.RememberToken), MobileUserType.Standard) ;
        }
    }
}
