namespace Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct
{
    /// <summary>
    /// Who owes whom by a reconciliation sum: ToContractor for a positive sum, FromContractor for a
    /// negative one, Equals for zero.
    /// </summary>
    public enum ContractorReconciliationInitialSumType
    {
        ToContractor,
        FromContractor,
        Equals,
    }
}
