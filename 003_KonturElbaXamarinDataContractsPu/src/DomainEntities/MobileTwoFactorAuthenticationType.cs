namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    /// <summary>
    /// Типы двухфакторной аутентификации 
    /// </summary>
    public enum MobileTwoFactorAuthenticationType
    {
        /// <summary>
        ///  Двухфакторная аутентификация выключена
        /// </summary>
        None = 0,
        SMS = 1,
        Push = 2,

        NoDoubleAuthentication = None,
        SmsAndPassword = SMS,
        PushAndPassword = Push,
    }
}
