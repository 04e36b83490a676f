/*
 * Checks for, runs and marks a database upgrade, updates a full-text index and persists the
 * schema.
 */
namespace Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade
{
    public interface IDatabaseUpgradeService
    {
        bool NeedToUpgrade();
        void SetDBAsUpgraded();
        void Upgrade();
        void UpdateFTS(IFtsIndex index);
        void PersistSchema();
    }
}
