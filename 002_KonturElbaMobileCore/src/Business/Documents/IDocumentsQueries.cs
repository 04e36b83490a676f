using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// Queries over the stored documents of the incoming or the outgoing list.
    /// </summary>
    public interface IDocumentsQueries
    {
        bool IsHaveAnyDocs(DocumentsQuerieMode mode);

        long GetCount(DocumentsQuerieMode mode);

        ITableQuery<Document> Request(DocumentsQuerieMode mode);
    }
}
