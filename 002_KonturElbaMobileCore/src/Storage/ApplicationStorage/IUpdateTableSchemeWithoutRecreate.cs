namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    /// <summary>
    /// Marks an entity whose table is not dropped when its layout changes: the upgrade only adds
    /// the new columns, so its rows are kept.
    /// </summary>
    public interface IUpdateTableSchemeWithoutRecreate
    {
    }
}
