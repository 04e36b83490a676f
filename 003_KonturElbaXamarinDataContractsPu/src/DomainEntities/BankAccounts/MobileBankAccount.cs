using System;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts
{
    /// <summary>
    /// Organization bank account as synced to the app; MobileContractorBankAccount reuses this
    /// shape for contractor accounts.
    /// </summary>
    public class MobileBankAccount : MobileOrganizationEntity
    {
		/// <summary>
		/// Информация о расчетном счете
		/// </summary>
        public MobileAccountInfo Account { get; set; }

		/// <summary>
		/// Счет по умолчанию
		/// </summary>
        public bool IsDefault { get; set; }

		/// <summary>
		/// Комментарий
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// Закрыт
		/// </summary>
		public bool Closed { get; set; }

		/// <summary>
		/// Привязан к Альфа Банку
		/// </summary>
		public bool ConnectedWithAlfa { get; set; }

		/// <summary>
		/// код валюты по ОКВ
		/// http://www.consultant.ru/document/cons_doc_LAW_64927/256d5a55804f8b53a41307fffb3f60d818152ffc/
		/// </summary>
		public string CurrencyCharCode { get; set; }

		/// <summary>
		/// Id транзитного счета (если таковой имеется)
		/// </summary>
		public Guid? TransitAccountId { get; set; }

		/// <summary>
		/// Тип расчетного счета (0 – обычный, 1 – расчетный счет зачисления выручки по банковским картам, 2 – транзитный)
		/// </summary>
		public MobileBankAccountType Type { get; set; }

		/// <summary>
		/// Способ начисления налогов
		/// </summary>
		public PaymentTaxScheme PaymentTaxScheme { get; set; }

		/// <summary>
		/// Тип автоматизации расчетного счета
		/// </summary>
		public MobileBankAccountAutomationType? AutomationType { get; set; }

		/// <summary>
		/// Состояние интеграции расчетного счета
		/// </summary>
		public MobileBankAccountIntegrationStatus? IntegrationState { get; set; }
	}
}
