/*
 * Forms of money Bank, Cash, Other and Visa (0 to 3); each later member is an alias, six of Bank
 * and two of Cash.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments
{
    public enum MobileFormOfMoney
    {
        Bank = 0,
        Cash = 1,
        Other = 2,
        Visa = 3,

        NonCash = Bank,
        Noncash = Bank,
        NonCashMoney = Bank,
        NonCashless = Bank,
        Cashless = Bank,
        ByBank = Bank,
        CashMoney = Cash,
        ByCash = Cash,
    }
}
