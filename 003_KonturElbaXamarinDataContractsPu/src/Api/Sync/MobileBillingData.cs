using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
    [SuppressMessage("StyleCop.CSharp.NamingRules",
        "SA1300:ElementMustBeginWithUpperCaseLetter",
        Justification = "Имена полей диктуются сервером.")]
    public class MobileBillingData
    {
        /// <summary>
        /// Дата отключения
        /// </summary>
        public DateTime PaidTill { get; set; }

        /// <summary>
        /// Тариф
        /// </summary>
        public MobileTariffLevel TariffLevel { get; set; }

        /// <summary>
        /// Текущий тариф
        /// </summary>
        public string CurrentTariff { get; set; }

        /// <summary>
        /// Количество организаций
        /// </summary>
        public int OrganizationCount { get; set; }

        /// <summary>
        /// Оплачено
        /// </summary>
        public bool Paid { get; set; }

        /// <summary>
        /// Организация ещё не закрыла пробный период
        /// </summary>
        public bool IsTrial { get; set; }

        /// <summary>
        /// Можно активировать бонусные 90 дней для новых ИП и ООО
        /// </summary>
        public bool IsNewIpReward { get; set; }
    }
}
