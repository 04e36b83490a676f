namespace Kontur.Elba.Mobile.Core.Business
{
    /// <summary>
    /// Marks a screen model of which the navigator keeps only one copy on top of the history.
    /// </summary>
    public interface ISingleTopCopyOfScreen
    {
    }
}
