namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts
{
    public enum MobileBankAccountIntegrationStatus
    {
        /// <summary>
        /// Идет регистрация компании в банке и получение сертификатов 
        /// </summary>
        Started = 0,

        /// <summary>
        /// Регистрация компании в банке и получение сертификатов успешно завершены 
        /// </summary>
        Completed = 1,

        /// <summary>
        /// Для данной компании могут быть получены вытяжки и отправленны платежные поручения в интегрированный банк
        /// </summary>
        Possible = 2,

        /// <summary>
        /// Для данной компании не могут быть получены вытяжки и отправленны платежные поручения в интегрированный банк 
        /// (например: об автоматизации банка и его подключении к Эльбе стало известно, после регистрации данной компании в этом банке) 
        /// </summary>
        Impossible = 3,

        SoonCanBeIntegrated = 4,
        NotConnected = 5,
        OldBank = 6,
        Application = 7,
        Statement = 8,

        Integrated = Completed,
        CanBeIntegrated = Possible,
    }
}
