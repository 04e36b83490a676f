/*
 * Builds one installation for core tests. A new organization with the given payment flag and
 * tariff is saved to the in-memory database, and the core's organization repository and
 * installation history are wired over that database with the test doubles. The builder methods
 * change the installation history and return the same instance, so a test can chain them before it
 * checks state.
 */
using System;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Tests.Core
{
    /// <summary>
    /// One installation with one current organization, wired with the core's own repositories
    /// over an in-memory database.
    /// </summary>
    public class TestAccount
    {
        public readonly InMemoryDatabase Database = new InMemoryDatabase();
        public readonly OrganizationRepository OrganizationRepository;
        public readonly InstallastionHistory InstallationHistory;

        public TestAccount(bool paid, MobileTariffLevel tariffLevel)
        {
            var organizationId = Guid.NewGuid();
            var context = new FixedOrganizationContext(organizationId);
            // The fixed context carries this row's id, so lookups of the current organization find
            // it.
            Database.Save(new Organization { Id = organizationId, Paid = paid, TariffLevel = tariffLevel });
            OrganizationRepository = new OrganizationRepository(Database, null, context);
            InstallationHistory = new InstallastionHistory(
                new DictionaryKeyValueStorage(),
                OrganizationRepository,
                new IgnoringLogInformationService(),
                new CurrentOrganizationLocalInfoRepository(new OrganizationLocalInfoRepository(Database), context));
        }

        public TestAccount WithCreatedDocuments(int count)
        {
            // A count of zero or less creates nothing.
            for (var i = 0; i < count; i++)
                InstallationHistory.DocumentCreated();
            return this;
        }

        public TestAccount LoggedIn()
        {
            InstallationHistory.UserLoggedIn("user@example.com");
            return this;
        }

        public TestAccount InDemoMode()
        {
            InstallationHistory.DemoMode = true;
            return this;
        }
    }
}
