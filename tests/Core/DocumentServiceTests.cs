using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Xunit;

namespace Tests.Core
{
    public class DocumentServiceTests
    {
        /// <summary>
        /// The licence check before a document is created: demo mode or a paid tariff above Free
        /// allow it; otherwise five created documents are the free limit, which stops only an
        /// installation that has logged in. It counts the larger of the documents this phone made and
        /// the documents the server counted with the deleted ones, so documents made elsewhere or
        /// deleted still use it up.
        /// </summary>
        [Theory]
        [InlineData(true, false, MobileTariffLevel.Free, 5, true, true)]
        [InlineData(false, true, MobileTariffLevel.Business, 5, true, true)]
        [InlineData(false, true, MobileTariffLevel.Free, 5, true, false)]
        [InlineData(false, false, MobileTariffLevel.Free, 4, true, true)]
        [InlineData(false, false, MobileTariffLevel.Business, 5, true, false)]
        [InlineData(false, false, MobileTariffLevel.Free, 5, false, true)]
        [InlineData(false, false, MobileTariffLevel.Free, 4, true, true, 4)]
        [InlineData(false, false, MobileTariffLevel.Free, 1, true, false, 5)]
        public void CanCreateDocumentWithoutPaid(bool demoMode, bool paid, MobileTariffLevel tariffLevel,
            int createdDocuments, bool loggedIn, bool expected, int countedByServer = 0)
        {
            var account = new TestAccount(paid, tariffLevel).WithCreatedDocuments(createdDocuments);
            var organization = account.OrganizationRepository.Get();
            organization.DocumentsCountWithDeleted = countedByServer;
            account.Database.Save(organization);
            if (demoMode)
                account.InDemoMode();
            if (loggedIn)
                account.LoggedIn();
            var documentService = new DocumentService(null, null, null, null,
                account.OrganizationRepository, account.InstallationHistory, null);

            Assert.Equal(expected, documentService.CanCreateDocumentWithoutPaid(MobileDocumentType.Bill));
        }
    }
}
