/*
 * Scopes database access to an organization id held inside the object rather than taken from the
 * application context. Every method takes the lock, throws while the id is Guid.Empty, and
 * otherwise stamps, checks or filters by that id, the same way OrganizationScope does.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;
using static System.String;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class SelectedOrganizationScope
    {
        /// <summary>
        /// Protected, so a subclass can change it, and Guid.Empty means no organization is selected
        /// yet.
        /// </summary>
        protected Guid OrganizationId;
        readonly IDatabase database;

        /// <summary>
        /// Shared with subclasses so that changing the id and reading it are serialized.
        /// </summary>
        protected readonly object lockObject = new object();

        /// <summary>
        /// Leaves the id as Guid.Empty, so every call throws until a subclass sets one.
        /// </summary>
        public SelectedOrganizationScope(IDatabase database)
        {
            this.database = database;
        }

        public SelectedOrganizationScope(Guid organizationId, IDatabase database)
        {
            OrganizationId = organizationId;
            this.database = database;
        }
        
        public void Save<T>(T data) where T : OrganizationEntity
        {
            lock (lockObject)
            {
                if (OrganizationId.Equals(Guid.Empty))
                    throw new Exception("SelectedOrganizationScope - не выбрана организация!");

                // The stored id overwrites whatever the entity carried.
                data.OrganizationId = OrganizationId;
                database.Save(data);
            }
        }

        public void Delete<T>(T data) where T : OrganizationEntity
        {
            lock (lockObject)
            {
                if (OrganizationId.Equals(Guid.Empty))
                    throw new Exception("SelectedOrganizationScope - не выбрана организация!");

                // Deleting an entity of another organization throws instead of deleting.
                if (data.OrganizationId != OrganizationId)
                    throw new ScopeViolationException();
                database.Delete(data);
            }
        }

        public T GetByIdOrDefault<T>(Guid id) where T : OrganizationEntity, new()
        {
            lock (lockObject)
            {
                if (OrganizationId.Equals(Guid.Empty))
                    throw new Exception("SelectedOrganizationScope - не выбрана организация!");

                var item = database.GetByIdOrDefault<T>(id);
                // A missing id gives null, and another organization's entity throws.
                if (item != null && item.OrganizationId != OrganizationId)
                {
                    throw new ScopeViolationException();
                }
                return item;
            }
        }

        public ITableQuery<T> Select<T>() where T : OrganizationEntity, new()
        {
            lock (lockObject)
            {
                if (OrganizationId.Equals(Guid.Empty))
                    throw new Exception("SelectedOrganizationScope - не выбрана организация!");

                return database.Select<T>().Where(x => x.OrganizationId == OrganizationId);
            }
        }
    }
}
