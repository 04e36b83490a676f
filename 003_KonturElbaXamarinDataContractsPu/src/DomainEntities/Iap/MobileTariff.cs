namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Iap
{
    /// <summary>
    /// One purchasable combination of a tariff level and period.
    /// </summary>
    public class MobileTariff
    {
        /// <summary>
        /// Тарифный уровень (Эконом,Оптимальный,Премиум)
        /// </summary>
        public MobileTariffLevel TariffLevel { get; set; }

        /// <summary>
        /// Период на который действует подписка (1 год/ 1 месяц)
        /// </summary>
        public MobileTariffPeriod TariffPeriod { get; set; }

        /// <summary>
        /// Продукт поставщика покупки. Получение этого идентификатора - отдельная бизнес логика, не имеющая отношение к тарифам
        /// </summary>
        public string AppStoreProductId { get; set; }
    }
}
