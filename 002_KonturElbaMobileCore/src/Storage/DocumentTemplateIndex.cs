/*
 * Reads document templates limited to what the current organization may see. Common templates are
 * visible everywhere, while organization templates are visible only to the organization that owns
 * them.
 */
using System;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class DocumentTemplateIndex
    {
        private readonly IDatabase database;
        private readonly IOrganizationContext organizationContext;

        public DocumentTemplateIndex(IDatabase database, IOrganizationContext organizationContext)
        {
            this.database = database;
            this.organizationContext = organizationContext;
        }

        public DocumentTemplate GetByIdOrDefault(Guid id)
        {
            var item = database.GetByIdOrDefault<DocumentTemplate>(id);
            // A common template is returned whatever its OrganizationId. An organization template
            // owned by another organization throws instead of being returned, and a missing id
            // gives null.
            if (item != null && item.TemplateType == MobileDocumentTemplateType.Organization && item.OrganizationId != organizationContext.Require())
            {
                throw new ScopeViolationException();
            }
            return item;
        }

        public ITableQuery<DocumentTemplate> Select()
        {
            // The id is read once into a local, so the filter compares against the value current
            // when Select was called.
            var organizationId = organizationContext.Require();
            return database.Select<DocumentTemplate>()
                .Where(x => x.TemplateType == MobileDocumentTemplateType.Common || x.OrganizationId == organizationId);
        }
    }
}
