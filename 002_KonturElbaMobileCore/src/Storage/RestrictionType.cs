namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// The parts of the data whose editing the server may forbid to old API versions.
    /// </summary>
    public enum RestrictionType
    {
        BankAccounts,
        Contractors,
        ContractorBankAccounts,
        Documents,
        KdrLines,
        Chat,
        PlannedPayment
    }
}
