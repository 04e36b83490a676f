/*
 * Reads actual and persisted table schemas, persists the actual ones, and holds a need-upgrade
 * flag.
 */
namespace Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade
{
    public interface IDatabaseSchema
    {
        TableSchema[] GetActualTableSchemas();
        TableSchema[] GetPersistedTableSchemas();
        void PersistTableSchemas();
        bool NeedUpgradeDatabase();
        void SetNeedUpgradeDatabase(bool value);
    }
}
