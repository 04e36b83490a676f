/*
 * Operation groups with implicit values 0 to 5. Business (0) is the default value. Many aliases
 * fold onto these six, and None, Empty, UserDefined and Default all equal WithoutGroup (5), so
 * None is not the zero value.
 */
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

        /// <summary>
        /// Payment is an alias of Business (0), so it is also the default value.
        /// </summary>
        Payment = Business,
        Taxes = TaxesAndContributions,
        TaxesAndFunds = TaxesAndContributions,
        SalaryAndReports = Employers,
        Employees = Employers,
        HumanResourseManagement = Employers,
        MoneyOnAccounts = BankOperations,
        OtherExpenses = Other,
        OtherTypes = Other,
        None = WithoutGroup,
        Empty = WithoutGroup,
        UserDefined = WithoutGroup,
        Default = WithoutGroup,
    }
}
