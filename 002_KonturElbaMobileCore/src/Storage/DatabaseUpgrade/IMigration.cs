namespace Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade
{
    /// <summary>
    /// A one-time data change; it is recorded as applied by its class name.
    /// </summary>
    public interface IMigration
    {
        void Run();
    }
}
