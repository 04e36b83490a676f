using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    /// <summary>
    /// Deal that groups documents with one contractor.
    /// </summary>
    public class MobileDeal : MobileOrganizationEntity
    {
        public string Name { get; set; }

        public string Comment { get; set; }

        public Guid? ContractorId { get; set; }

        public MobileDealStatus Status { get; set; }

        public bool Incoming { get; set; }

        /// <summary>
        /// Признак того, что сделку создал сервис десктопной инфраструктуры из-под макросов.
        /// </summary>
        public bool CreatedAutomatically { get; set; }
    }
}
