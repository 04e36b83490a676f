namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// The tab of the documents screen.
    /// </summary>
    public enum DocumentTabType
    {
        Outcoming,
        Incoming
    }
}
