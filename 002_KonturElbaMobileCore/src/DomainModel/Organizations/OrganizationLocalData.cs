/*
 * Keeps one OrganizationLocalData row, holding FromFocus, per organization id, and lets callers
 * read it or change it in place for the current organization.
 */
using Kontur.Elba.Mobile.Core.Storage;
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.Core.DomainModel.Organizations
{
    [Table("OrganizationLocalData")]
    public class OrganizationLocalData : OrganizationEntity, IUpdateTableSchemeWithoutRecreate
    {
        /// <summary>
        /// Создана ли организация через фокус
        /// </summary>
        public bool FromFocus { get; set; }
    }

    public class OrganizationLocalDataRepository
    {
        private readonly IDatabase database;
        private readonly IOrganizationContext context;

        public OrganizationLocalDataRepository(IDatabase database, IOrganizationContext context)
        {
            this.database = database;
            this.context = context;
        }

        public OrganizationLocalData GetLocalData(Guid? organizationId = null)
        {
            // Falls back to the current organization from context. With no matching row it returns
            // a new unsaved instance, and more than one match makes SingleOrDefault throw.
            organizationId = organizationId ?? context.GetOrDefault();
            return
                database.Select<OrganizationLocalData>()
                    .Where(x => x.OrganizationId == organizationId)
                    .SingleOrDefault() ?? new OrganizationLocalData();
        }

        /// <summary>
        /// With no current organization the callback never runs and nothing is written.
        /// </summary>
        public void UpdateLocalData(Action<OrganizationLocalData> newdata)
        {
            var localData = GetLocalData();
            var organizationId = context.GetOrDefault();
            if(!organizationId.HasValue)
                return;

            newdata(localData);
            // Assigned after the callback, so the saved row belongs to the current organization
            // even for a new instance or if the callback changed the id.
            localData.OrganizationId = organizationId.Value;
            database.Save(localData);
        }
    }
}
