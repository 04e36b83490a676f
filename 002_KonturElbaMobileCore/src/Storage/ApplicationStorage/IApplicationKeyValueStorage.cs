namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    /// <summary>
    /// Application-wide string values by key.
    /// </summary>
    public interface IApplicationKeyValueStorage
    {
        void Save(string key, string value);
        bool TryGet(string key, out string value);
        void Delete(string key);
    }
}
