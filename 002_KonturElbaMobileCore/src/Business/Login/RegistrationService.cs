/*
 * Registers users through the registration API and records each new organization in the local
 * database. The real-user path also puts the new context into use and notes the login in
 * installation history. The demo path only saves the organization and leaves those steps to its
 * caller. If the API call throws, nothing is saved.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Api.Registration;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class RegistrationService
    {
        private readonly IRegistrationApi registrationApi;
        private readonly IInstallationHistory installationHistory;
        private readonly IAmbientContext ambientContext;
        private readonly IDatabase database;

        public RegistrationService(IRegistrationApi registrationApi,
                                   IInstallationHistory installationHistory,
                                   IAmbientContext ambientContext,
                                   IDatabase database)
        {
            this.registrationApi = registrationApi;
            this.installationHistory = installationHistory;
            this.ambientContext = ambientContext;
            this.database = database;
        }

        public async Task<AuthenticationContext> RegisterNotDummyUser(MobileLegalFormType legalForm, string login, string password)
        {
            // The API answer supplies the abonent and organization ids for the local record, so
            // the save has to follow this call.
            var authenticationContext = await registrationApi.RegisterUser(new Xamarin.DataContracts.PublicInterface.Mobile.Api.Registration.MobileRegisterRequest(login, password, legalForm));
            database.Save(new Organization
            {
                AbonentId = authenticationContext.AbonentId,
                Id = authenticationContext.OrganizationId,
                DemoUser = false,
                Created = DateTimeHelpers.Now,
                LegalForm = legalForm
            });
            // Unlike the demo path, this path puts the new context into use and remembers the
            // login, so the caller receives an account that is already active.
            ambientContext.Use(authenticationContext);
            installationHistory.UserLoggedIn(login);
            return authenticationContext;
        }
        
        public async Task<AuthenticationContext> RegisterDemoUserWithData(MobileLegalFormType legalForm)
        {
            var authenticationContext = await registrationApi.RegisterDemoUserWithData(legalForm);
            // This is the same record as the real-user path except that DemoUser is true; the
            // ambient context and installation history are left as they were.
            database.Save(new Organization
            {
                AbonentId = authenticationContext.AbonentId,
                Id = authenticationContext.OrganizationId,
                DemoUser = true,
                Created = DateTimeHelpers.Now,
                LegalForm = legalForm
            });
            return authenticationContext;
        }
        
    }

    public class RegistrationServiceResult
    {
        public AuthenticationContext AuthenticationContext { get; set; }
        public bool Success { get; set; }
        public string Error { get; set; }
    }
}
