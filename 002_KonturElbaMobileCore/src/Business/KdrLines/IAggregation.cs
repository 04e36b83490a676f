namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    /// <summary>
    /// Marks a row type that is read from a database view of aggregated values rather than stored
    /// as a table.
    /// </summary>
    public interface IAggregation
    {
    }
}
