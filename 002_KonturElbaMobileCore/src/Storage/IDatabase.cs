/*
 * Save, delete and query for any Entity type, with no new() requirement.
 */
namespace Kontur.Elba.Mobile.Core.Storage
{
    public interface IDatabase
    {
        void Save<T>(T data) where T : Entity;
        void Delete<T>(T data) where T : Entity;
        ITableQuery<T> Select<T>() where T : Entity;
    }
}
