/*
 * Queries documents in the organization scope, splitting them into outgoing and incoming by
 * whether their type is in the matching type list. Request builds the query; IsHaveAnyDocs and
 * GetCount run it.
 */
using System.Linq;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentsQueries : IDocumentsQueries
    {
        private readonly IOrganizationScope organizationScope;
        private readonly ILog log;

        public DocumentsQueries(IOrganizationScope organizationScope, ILog log)
        {
            this.organizationScope = organizationScope;
            this.log = log;
        }

        /// <summary>
        /// Any exception is logged and reported as false, so a failed query reads as no documents;
        /// GetCount has no such guard and lets exceptions propagate.
        /// </summary>
        public bool IsHaveAnyDocs(DocumentsQuerieMode mode)
        {
            try
            {
                var any = this.Request(mode).FirstOrDefault();
                return any!=null;
            }
            catch (System.Exception e)
            {
                log.Error("IsHaveAnyDocs error",e);
                return false;
            }
        }

        public long GetCount(DocumentsQuerieMode mode)
        {
            return this.Request(mode).Count();
        }

        /// <summary>
        /// Every mode other than Outcoming uses the incoming type list.
        /// </summary>
        public ITableQuery<Document> Request(DocumentsQuerieMode mode)
        {
            return mode != DocumentsQuerieMode.Outcoming 
                ? this.organizationScope.Select<Document>().Where(x => MobileDocumentTypesIncoming.Types.Contains(x.Type)) 
                : this.organizationScope.Select<Document>().Where(x => MobileDocumentTypesOutgoing.Types.Contains(x.Type));
        }
    }
}
