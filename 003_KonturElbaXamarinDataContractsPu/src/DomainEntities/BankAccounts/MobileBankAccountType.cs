namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts
{
    public enum MobileBankAccountType
    {
        /// <summary>
        /// Банковский счет в рублях
        /// </summary>
        Ruble,
        /// <summary>
        /// Банковский счет в иностранной валюте 
        /// </summary>
        Currency,
        /// <summary>
        /// Не используется с версии V1
        /// </summary>
        Transit,

        General,
        Secondary,
        Deposited,
        Personal,

        Rub = Ruble,
        RUB = Ruble,
        RuAccount = Ruble,
        AccountRuble = Ruble,
        CurrentAccount = Ruble,
        Workday = Ruble,
        TransitAccount = Transit,
        Special = Transit,
    }
}
