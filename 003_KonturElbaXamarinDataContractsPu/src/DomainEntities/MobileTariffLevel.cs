namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public enum MobileTariffLevel
    {
        /// <summary>
        /// Базовый
        /// </summary>
        Free = 0,
        /// <summary>
        /// Старый Базовый
        /// </summary>
        Basic = 1,
        /// <summary>
        /// Эконом
        /// </summary>
        Econom = 2,
        /// <summary>
        /// Бизнес
        /// </summary>
        Business = 3,
        /// <summary>
        /// Бизнес+
        /// </summary>
        BusinessPlus = 4,
        /// <summary>
        /// Премиум
        /// </summary>
        Premium,
        /// <summary>
        /// Старый Контур.Банк
        /// </summary>
        KonturBank,
        /// <summary>
        /// Премиум+
        /// </summary>
        SuperPremium = 7,

        Protect = 8,
        Single = 9,
        Profi = 10,
        Unknown = 11,
    }
}
