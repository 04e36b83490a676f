namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Iap
{
    /// <summary>
    /// Subscription offer for one tariff with its levels.
    /// </summary>
    public class MobileOffer
    {
        /// <summary>
        /// Тариф на русском
        /// </summary>
        public string TariffName { get; set; }
        /// <summary>
        /// Тарифные уровни: Эконом, Оптимальный, Премиум
        /// </summary>
        public MobileTariff[] Tariffs { get; set; }
        
        /// <summary>
        /// Краткое описание тарифа
        /// </summary>
        public string ShortDescription { get; set; }
        /// <summary>
        /// Список описаний возможностей, которые включены в основной тариф
        /// </summary>
        public string[] FeatureDescriptionList { get; set; }
        /// <summary>
        /// Список описаний возможностей, которые доступны пользователям, как платная надстройка над основным тарифным планом
        /// </summary>
        public string[] OnlyWebFeatureDescriptionList { get; set; }
    }
}
