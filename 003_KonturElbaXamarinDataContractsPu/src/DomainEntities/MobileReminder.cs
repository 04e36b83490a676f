/*
 * Organization-scoped record that points to a document only through DocumentId.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobileReminder : MobileOrganizationEntity
    {
        public Guid DocumentId { get; set; }
    }
}
