namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public enum MobileUserType
    {
        /// <summary>
        /// Основной пользователь
        /// </summary>
        Main = 0,
        /// <summary>
        /// Менеджер
        /// </summary>
        Manager = 1,
        /// <summary>
        /// Владелец, если пользователей несколько
        /// </summary>
        Owner = 2,

        Standard = 3,
        Organization = 4,

        Administrator = Manager,
    }
}
