/*
 * Keeps a deal of an organization as a stored record, optionally linked to a contractor. It holds
 * a status and flags for incoming and automatic creation. Define indexes it on OrganizationId.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.DomainModel.Deals
{
    [Table("Deal")]
    public class Deal : OrganizationEntity, IDefineIndexes<Deal>
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public Guid? ContractorId { get; set; }
        public MobileDealStatus Status { get; set; }
        public bool Incoming { get; set; }
        public bool CreatedAutomatically { get; set; }

        public void Define(IndexBuilder<Deal> builder)
        {
            builder.Index(x => x.OrganizationId);
        }
    }
}
