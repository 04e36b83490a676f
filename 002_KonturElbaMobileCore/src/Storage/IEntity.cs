namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// Marks a type stored in its own table.
    /// </summary>
    public interface IEntity
    {
    }
}
