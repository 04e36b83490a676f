/*
 * Organization-owned reconciliation record for one contractor over a start-to-end date range, with
 * a single decimal total.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public class MobileReconciliationAct : MobileOrganizationEntity
    {
        public Guid ContractorId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public decimal TotalSum { get; set; }
    }
}
