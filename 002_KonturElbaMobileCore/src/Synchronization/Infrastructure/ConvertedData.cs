/*
 * Turns one MobileGetUpdatesResponse from the sync API into local domain objects in a single pass.
 * ToLocal builds the whole snapshot through an object initializer, running each server collection
 * through Select with the matching Converter.ToLocal overload. Get builds the Organization and
 * then copies onto it the many account-wide flags, billing values and sync settings that the
 * response carries outside its Organization entity. Most properties have private setters, so only
 * ToLocal fills them; the few with public setters can be replaced afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Deals;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.DomainModel.Letters;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using MobilePaymentBillRelation = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobilePaymentBillRelation;

namespace Kontur.Elba.Mobile.Core.Synchronization.Infrastructure
{
    public class ConvertedData
    {
        public Organization Organization { get; private set; }

        public Contractor[] Contractors { get; private set; }

        public Document[] Documents { get; private set; }

        public DocumentItem[] DocumentItems { get; private set; }

        public Deal[] Deals { get; private set; }

        public KdrLine[] KdrLines { get; private set; }

        public BankAccount[] BankAccounts { get; private set; }

        public ContractorBankAccount[] ContractorBankAccounts { get; private set; }

        public DomainModel.PaymentBillRelation[] PaymentBillRelations { get; private set; }

        public Group[] Groups { get; private set; }

        public GroupMapping[] GroupMappings { get; private set; }

        public Reminder[] Reminders { get; private set; }

        public DocumentTemplate[] DocumentTemplates { get; private set; }

        /// <summary>
        /// Taken as-is from the response, with no conversion.
        /// </summary>
        public MobileTwoFactorAuthenticationType TwoFactorAuthentication { get; private set; }

        public ReconciliationAct[] ReconciliationActs { get; private set; }

        public SentDocument[] SentDocuments { get; private set; }

        public Letter[] Letters { get; private set; }

        public System.Guid UserId { get; private set; }

        public RegionUsnData UsnRegionData { get; private set; }

        public RecognizedDocument[] RecognizedDocuments { get; set; }

        /// <summary>
        /// Assigned straight from the response in ToLocal without going through Select, so unlike
        /// the converted arrays this can be null when the server sends none.
        /// </summary>
        public MobileToggledFeature[] TurnedOnFeatures { get; set; }

        public ChosenOne[] ChosenOnes { get; set; }

        public ServerApplicationOption[] ServerApplicationOption { get; set; }

        public bool IsSendMailFromUserEmail { get; set; }

        public string UserEmail { get; set; }

        public PlannedPayment[] PlannedPayments { get; set; }

        public WhatsNewItemState[] WhatsNewItemStates { get; private set; }

        public DocumentDiadocStatus[] DiadocStatuses { get; private set; }

        /// <summary>
        /// Passed through unconverted like TurnedOnFeatures, so it may be null rather than an empty
        /// array.
        /// </summary>
        public string[] IntegrationTerminatedBanksNames { get; set; }

        public static ConvertedData ToLocal(MobileGetUpdatesResponse data)
        {
            // Initializer members run in the order written, so Get(data) runs first. UsnRegionData
            // needs data.Organization.Id, and Get reads data.BillingData, so both must be present
            // in the response for the conversion to complete.
            return new ConvertedData
                {
                    Organization = Get(data),
                    Contractors = Select(data.Contractors, Converter.ToLocal),
                    Documents = Select(data.Documents, Converter.ToLocal),
                    DocumentItems = Select(data.DocumentItems, Converter.ToLocal),
                    Deals = Select(data.Deals, Converter.ToLocal),
                    KdrLines = Select(data.KdrLines, Converter.ToLocal),
                    Reminders = Select(data.Reminders, Converter.ToLocal),
                    BankAccounts = Select(data.BankAccounts, Converter.ToLocal),
                    ContractorBankAccounts = Select(data.ContractorBankAccounts, Converter.ToLocal),
                    PaymentBillRelations = Select(data.PaymentBillRelations, Converter.ToLocal),
                    Groups = Select(data.Groups, Converter.ToLocal),
                    GroupMappings = Select(data.GroupMappings, Converter.ToLocal),
                    DocumentTemplates = Select(data.DocumentTemplates, Converter.ToLocal),
                    RecognizedDocuments = Select(data.RecognizedDocuments, Converter.ToLocal),
                    ChosenOnes = Select(data.ChosenOnes, Converter.ToLocal),
                    ServerApplicationOption = Select(data.ApplicationOption, Converter.ToLocal),
                    TwoFactorAuthentication = data.TwoFactorAuthenticationType,
                    ReconciliationActs = Select(data.ReconciliationActs, Converter.ToLocal),
                    SentDocuments = Select(data.SentDocuments, Converter.ToLocal),
                    Letters = Select(data.Letters, Converter.ToLocal),
                    UserId = data.UserId,
                    UsnRegionData = Converter.ToLocal(data.RegionUsnData, data.Organization.Id),
                    IntegrationTerminatedBanksNames = data.IntegrationTerminatedBanksNames,
                    TurnedOnFeatures = data.TurnedOnFeatures,
                    PlannedPayments = Select(data.PlannedPayments, Converter.ToLocal),
                    WhatsNewItemStates = Select(data.WhatsNewItemStates, Converter.ToLocal),
                    DiadocStatuses = Select(data.DiadocStatuses, Converter.ToLocal)
                };
        }

        /// <summary>
        /// Converts a server collection into a local array, keeping item order. A null source
        /// becomes an empty list, so every array built here is non-null. For example, a null
        /// data.Letters yields an empty Letter array, and a list of three letters yields three
        /// converted items. ToArray runs the converter eagerly, exactly once per item.
        /// </summary>
        private static TTarget[] Select<TSource, TTarget>(IEnumerable<TSource> source, System.Func<TSource, TTarget> converter)
        {
            if (source == null)
                source = new List<TSource>();
            return source.Select(converter).ToArray();
        }

        /// <summary>
        /// Converts the organization entity, then adds the values that the response keeps at its
        /// top level or under BillingData. The caller relies on all of these being present on the
        /// returned Organization.
        /// </summary>
        private static Organization Get(MobileGetUpdatesResponse data)
        {
            var organization = Converter.ToLocal(data.Organization);
            // These counters and flags come from the response itself, not from data.Organization,
            // so Converter.ToLocal cannot set them.
            organization.DocumentsCountWithDeleted = data.DocumentsCountWithDeleted;
            organization.BalanceDelta = data.BalanceDelta;
            // The tariff and payment fields all come from data.BillingData, which is dereferenced
            // for each of them.
            organization.OrganizationCount = data.BillingData.OrganizationCount;
            organization.PaidTill = data.BillingData.PaidTill;
            organization.TariffLevel = data.BillingData.TariffLevel;
            organization.CurrentTariff = data.BillingData.CurrentTariff;
            organization.IsTrial = data.BillingData.IsTrial;
            organization.IsNewIpReward = data.BillingData.IsNewIpReward;
            organization.InnLocked = data.InnLocked;
            organization.BankSyncOn = data.BankSyncOn;
            organization.CanGetNewOrganizationBonus = data.CanGetNewOrganizationBonus;
            organization.HaveAllRequisitesForSimpleDocuments = data.HaveAllRequisitesForSimpleDocuments;
            organization.MustPayTradingFee = data.MustPayTradingFee;
            organization.InnLockedReason = data.InnLockedReason;
            organization.RegistrationDateLocked = data.RegisrationDateLocked;
            organization.ShowTasks = data.ShowTasks;
            organization.HasEmployees = data.HasEmployees;
            organization.UsnTax = data.UsnTax;
            organization.IsStampOrSignsUploaded = data.IsStampOrSignsUploaded;
            organization.LetterSignature = data.LetterSignature;
            organization.SendBillsWithQrCode = data.SendBillsWithQrCode;
            // TaxData is read from the raw server organization's TaxScheme, not from the converted
            // object.
            organization.TaxData = data.Organization.TaxScheme;
            organization.Paid = data.BillingData.Paid;
            organization.WebsiteUrl = data.WebsiteUrl;
            organization.BankSyncData = data.BankSyncData;
            organization.CashSyncData = data.CashSyncData;
            // LastUpdate is the local clock at conversion time, whereas LastSyncServerDate below
            // is the date reported by the server.
            organization.LastUpdate = DateTimeHelpers.Now;
            organization.IsSendMailFromUserEmail = data.IsSendMailFromUserEmail;
            organization.UserEmail = data.UserEmail;
            organization.SelectedCertificateType = data.SelectedCertificateType;
            organization.SpecialOfferAppearanceType = data.SpecialOfferAppearanceType;
            organization.SpecialOfferPeriod = data.SpecialOfferPeriod;
            organization.LastSyncServerDate = data.LastSyncServerDate;
            organization.PaymentPurposes = data.PaymentPurposes;
            return organization;
        }
    }
}
