/*
 * Bank kinds with explicit values, and no member at 0. Value 8 is unused, the test banks sit at
 * 100 to 103, Other is 99999, and 14 to 18 are declared after Other. SberBank and OtkritieBank
 * differ from Sberbank and Otkritie only in spelling and share their values, 6 and 11.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts
{
    // ReSharper disable InconsistentNaming
    public enum MobileBankAccountAutomationType
    {
        AlfaBank = 1,
        Tochka = 2,
        ModulBank = 3,
        Tinkoff = 4,
        Elbank = 5,
        Sberbank = 6,
        Avangard = 7,
        LockoBank = 9,
        KonturBank = 10,
        Otkritie = 11,
        Sovcombank = 12,
        UralFd = 13,
        TestBankGatewayBank = 100,
        TestBankWithOAuthGatewayBank = 101,
        TestSyncBank = 102,
        TestAsyncBank = 103,
        Other = 99999,

        SvyaznoyBank = 14,
        Osmp = 15,
        OpenBank = 16,
        UniCreditBank = 17,
        Embedded = 18,

        SberBank = Sberbank,
        OtkritieBank = Otkritie,
    }
}
