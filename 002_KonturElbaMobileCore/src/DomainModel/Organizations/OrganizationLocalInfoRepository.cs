/*
 * Keeps per-organization local counters, a registration flag and a JSON list of debtors in an
 * entity whose Id is the organization id. The repository loads the entity by that id and saves it
 * back.
 */
using Kontur.Elba.Mobile.Core.Storage;
using System;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.DomainModel.Organizations
{
    public class OrganizationLocalInfo : Entity, IUpdateTableSchemeWithoutRecreate
    {
        public bool ChatNotificationsOnceRegistered { get; set; }
        public int LocalDocumentCreatedCounter { get; set; }

        public string DebtorsValue { get; set; }

        [Ignore]
        public MobileDebtor[] Debtors
        {
            get
            {
                // Both an empty DebtorsValue and a null result from the deserializer become a
                // zero-length array.
                var debtors = string.IsNullOrEmpty(DebtorsValue) ? new MobileDebtor[0] : JsonSerializer.Deserialize<MobileDebtor[]>(DebtorsValue);
                return debtors ?? (new MobileDebtor[0]);
            }
            set { DebtorsValue = JsonSerializer.SerializeToString(value); }
        }
    }

    public class OrganizationLocalInfoRepository
    {
        private readonly IDatabase database;

        public OrganizationLocalInfoRepository(IDatabase database)
        {
            this.database = database;
        }

        public OrganizationLocalInfo GetLocalInfo(Guid organizationId)
        {
            // A missing row yields a new instance carrying the organization id; it is not stored
            // until it is passed to Save.
            var info = database.GetByIdOrDefault<OrganizationLocalInfo>(organizationId);
            if(info == null)
            {
                info = new OrganizationLocalInfo();
                info.Id = organizationId;
            }
            return info;
        }

        public void Save(OrganizationLocalInfo organization)
        {
            database.Save(organization);
        }
    }
}
