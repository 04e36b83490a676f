namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// Where a file lives: the application's own folder, its local private folder, or shared
    /// external storage.
    /// </summary>
    public enum FileStorageMode
    {
        AppPrivate,
        PrivateLocal,
        External
    }
}
