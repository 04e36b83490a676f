/*
 * Drops and creates the full-text search table.
 */
namespace Kontur.Elba.Mobile.Core.Storage.FullText
{
    public interface IFullTextSearchStore
    {
        void DropTable();
        void CreateTable();
    }
}
