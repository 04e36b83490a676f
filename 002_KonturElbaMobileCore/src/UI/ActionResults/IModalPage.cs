namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    /// <summary>
    /// A screen opened for a result; Output is handed to the caller's continuation when it closes.
    /// </summary>
    public interface IModalPage
    {
        object Output();
    }
}
