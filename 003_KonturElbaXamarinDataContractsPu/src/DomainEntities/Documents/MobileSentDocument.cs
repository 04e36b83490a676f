/*
 * Organization-scoped record that refers to a document only by DocumentId.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public class MobileSentDocument : MobileOrganizationEntity
    {
        public Guid DocumentId { get; set; }
    }
}
