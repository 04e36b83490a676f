/*
 * Organization-scoped record linking a document by DocumentId to a status caption and an optional
 * sent date.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public class MobileDocumentDiadocStatus : MobileOrganizationEntity
    {
        public Guid DocumentId { get; set; }

        public string StatusCaption { get; set; }

        public DateTime? SentDate { get; set; }
    }
}
