namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    /// <summary>
    /// How completely the requisites a document needs are filled in.
    /// </summary>
    public enum FillMissingRequisitesStatus
    {
        Filled,
        PartiallyFilled,
        NotFilled
    }
}
