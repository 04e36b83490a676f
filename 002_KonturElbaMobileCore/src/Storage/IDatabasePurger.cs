/*
 * Purges all data or the table of one entity type.
 */
namespace Kontur.Elba.Mobile.Core.Storage
{
    public interface IDatabasePurger
    {
        void Purge();
        void PurgeType<TTable>() where TTable : Entity;
    }
}
