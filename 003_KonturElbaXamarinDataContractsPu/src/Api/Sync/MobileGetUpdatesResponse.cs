/*
 * Bundles everything one sync round returns. This covers organization, billing and tax data,
 * balances, feature and lock flags, user and mail settings, and arrays of entities such as
 * documents, payments, contractors, bank accounts, reports, tasks and letters. Most arrays
 * correspond to a revision counter in MobileGetUpdatesRequest, while the scalar members describe
 * the current state. ApiRestrictions tells the client the minimal API version for each data area.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
	public class MobileGetUpdatesResponse
	{
		public MobileOrganization Organization { get; set; }

		/// <summary>
		/// Counts documents including deleted ones, so it can differ from the length of Documents.
		/// </summary>
		public int DocumentsCountWithDeleted { get; set; }

		public MobileBillingData BillingData { get; set; }

		/// <summary>
		/// Holds changes to balances, with bank deltas keyed by a Guid for each account.
		/// BalanceData, further down, holds absolute bank and cash balances.
		/// </summary>
		public MobileBalanceDelta BalanceDelta { get; set; }

		public bool BankSyncOn { get; set; }

		public bool HaveAllRequisitesForSimpleDocuments { get; set; }

		public bool InnLocked { get; set; }

		public string InnLockedReason { get; set; }

		public bool IsStampOrSignsUploaded { get; set; }

		public bool RegisrationDateLocked { get; set; }

		public bool HasEmployees { get; set; }

		public bool ShowTasks { get; set; }

		public decimal UsnTax { get; set; }

		public bool CanGetNewOrganizationBonus { get; set; }

		public MobileDocument[] Documents { get; set; }

		public MobileToggledFeature[] TurnedOnFeatures { get; set; }

		public MobileDebtor[] Debtors { get; set; }

		public MobileDocumentItem[] DocumentItems { get; set; }

		/// <summary>
		/// Payment lines arrive as MobilePayment items under the KdrLines name and correspond to
		/// KdrLineRevision in the request.
		/// </summary>
		public MobilePayment[] KdrLines { get; set; }

		public MobilePaymentBillRelation[] PaymentBillRelations { get; set; }

		public DomainEntities.Contractors.MobileContractor[] Contractors { get; set; }

		/// <summary>
		/// Each entry is a full MobileBankAccount extended with a ContractorId that names the
		/// contractor owning the account.
		/// </summary>
		public DomainEntities.Contractors.MobileContractorBankAccount[] ContractorBankAccounts { get; set; }

		public DomainEntities.BankAccounts.MobileBankAccount[] BankAccounts { get; set; }

		public MobileGroup[] Groups { get; set; }

		public MobileDocumentTemplate[] DocumentTemplates { get; set; }

		public MobileDeal[] Deals { get; set; }

		public MobileGroupMapping[] GroupMappings { get; set; }

		public MobileReport[] Reports { get; set; }

		public MobileTask[] Tasks { get; set; }

		public MobileReminder[] Reminders { get; set; }

		public MobileTaxData TaxData { get; set; }

		/// <summary>
		/// BankSyncData and CashSyncData each give, per bank or cash integration, the last
		/// synchronized day and an optional automation or provider type.
		/// </summary>
		public MobileBankSyncData[] BankSyncData { get; set; }

		public MobileCashSyncData[] CashSyncData { get; set; }

		public MobileChosenOne[] ChosenOnes { get; set; }

		public MobileKeyValueApplicationOption[] ApplicationOption { get; set; }

		public MobileReconciliationAct[] ReconciliationActs { get; set; }

		public MobileSentDocument[] SentDocuments { get; set; }

		public MobileLetter[] Letters { get; set; }

		public MobileWhatsNewItemState[] WhatsNewItemStates { get; set; }

		public MobileBalanceData BalanceData { get; set; }

		public string WebsiteUrl { get; set; }

		public bool MustPayTradingFee { get; set; }

		public MobileTwoFactorAuthenticationType TwoFactorAuthenticationType { get; set; }

		public Guid UserId { get; set; }

		/// <summary>
		/// Ограничения на версии с сервера
		/// </summary>
		public MobileApiVersionRestrictions ApiRestrictions { get; set; }

		public MobileRegionUsnData RegionUsnData { get; set; }

		/// <summary>
		/// Each recognized document carries its recognition info and the extracted entities, with
		/// the names of uncertain properties attached.
		/// </summary>
		public MobileDocumentRecognitionResult[] RecognizedDocuments { get; set; }

		/// <summary>
		/// Показывать сотруднику предупреждение о том, что интеграция с банком отключена
		/// </summary>
		public bool IsBankIntegrationTerminatedWarningVisible { get; set; }

		/// <summary>
		/// Флаг того, что нужно отправлять email с email-адреса пользователя
		/// </summary>
		public bool IsSendMailFromUserEmail { get; set; }

		public string UserEmail { get; set; }

		public MobilePlannedPayment[] PlannedPayments { get; set; }

		public MobileCertificateType? SelectedCertificateType { get; set; }

		public MobileSpecialOfferAppearanceType SpecialOfferAppearanceType { get; set; }

		public MobilePeriod SpecialOfferPeriod { get; set; }

		public DateTime LastSyncServerDate { get; set; }

		public MobileOperationTypeHint[] PaymentPurposes { get; set; }

		public MobileDocumentDiadocStatus[] DiadocStatuses { get; set; }

		/// <summary>
		/// Подпись к письмам поддержки.
		/// </summary>
		public string LetterSignature { get; set; }

		/// <summary>
		/// Массив названий банков с отключённой интеграцией.
		/// </summary>
		public string[] IntegrationTerminatedBanksNames { get; set; }

		/// <summary>
		/// Отправлять счета с QR кодом
		/// </summary>
		public bool SendBillsWithQrCode { get; set; }
	}
}
