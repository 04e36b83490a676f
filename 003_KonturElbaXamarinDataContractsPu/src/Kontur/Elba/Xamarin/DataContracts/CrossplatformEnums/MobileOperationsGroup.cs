namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums
{
    // ReSharper disable InconsistentNaming
    public enum MobileOperationsGroup
    {
        Business,
        TaxesAndContributions,
        Employers,
        BankOperations,
        Other,
        WithoutGroup,
    }
}
