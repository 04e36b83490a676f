using System;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// Saves and deletes documents locally and queues the matching commands for the server; also
    /// tells whether an unpaid tariff still allows creating a document of a type.
    /// </summary>
    public interface IDocumentService
    {
        bool CanCreateDocumentWithoutPaid(MobileDocumentType documentType);

        void Delete(Guid id);

        void Save(Document document, DocumentItem[] items = null, bool forceNewItem = false);
    }
}
