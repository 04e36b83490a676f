using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reference;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    /// <summary>
    /// The server's reference lists of operation types and payment document types. They are kept
    /// in the application storage and fetched again during sync once a day, or on the next sync
    /// after InvalidateCacheTimer.
    /// </summary>
    public class PaymentReferencesProvider
    {
        private const string ReferencesKey = "PaymentReferences";

        private const string ReferencesTimeToUpdateKey = "PaymentReferencesTimeToUpdate";

        private const int CacheTimeSeconds = 24 * 60 * 60;

        private readonly IReferenceApi referenceApi;
        private readonly IApplicationKeyValueStorage applicationKeyValueStorage;
        private readonly Lazy<OrganizationRepository> organizationRepository;
        private readonly ILog log;

        private volatile MobilePaymentReferences references;

        public PaymentReferencesProvider(
            IReferenceApi referenceApi,
            IApplicationKeyValueStorage applicationKeyValueStorage,
            Lazy<OrganizationRepository> organizationRepository,
            ILog log)
        {
            this.referenceApi = referenceApi;
            this.applicationKeyValueStorage = applicationKeyValueStorage;
            this.organizationRepository = organizationRepository;
            this.log = log;

            // Unreadable stored lists count as missing, so the next sync fetches them again.
            try
            {
                references = applicationKeyValueStorage.GetOrDefault<MobilePaymentReferences>(ReferencesKey);
            }
            catch (Exception e)
            {
                references = null;
                log.Error("Загрузка справочников платежей из хранилища", e);
            }
        }

        public async Task UpdateDataFromServerIfNeed()
        {
            if (!ItsTimeForUpdate())
                return;

            var result = await referenceApi.GetPaymentReference().ConfigureAwait(false);
            if (result == null)
                return;

            references = result;
            applicationKeyValueStorage.Save(ReferencesKey, result);
            applicationKeyValueStorage.Save(ReferencesTimeToUpdateKey, (DateTime?)DateTimeHelpers.Now);
        }

        /// <summary>
        /// Backdates the update time, so the next sync fetches the lists again.
        /// </summary>
        public void InvalidateCacheTimer()
        {
            applicationKeyValueStorage.Save(ReferencesTimeToUpdateKey, (DateTime?)DateTimeHelpers.Now.AddDays(-90));
        }

        /// <summary>
        /// Operation types of the given form of money and direction that apply to the legal form,
        /// grouped for display.
        /// </summary>
        public IEnumerable<MobileOperationType> GetOperationTypesList(MobileFormOfMoney formOfMoney, bool isIncome, MobileLegalFormType legalForm)
        {
            var operationTypes = OperationTypes
                .Where(x => x.FormOfMoney == formOfMoney
                            && x.IsIncome == isIncome
                            && (x.ExactLegalForm == null || x.ExactLegalForm == legalForm))
                .ToArray();
            return OperationTypeHelper.GetOperationTypesWithGrouping(operationTypes);
        }

        /// <summary>
        /// Document types of the given form of money that apply to the direction and the legal form;
        /// a type without a direction or a legal form applies to all.
        /// </summary>
        public MobileKdrDocumentType[] GetDocumentTypesList(MobileFormOfMoney formOfMoney, bool isIncome, MobileLegalFormType legalForm)
        {
            return DocumentTypes
                .Where(x => x.FormOfMoney == formOfMoney
                            && (x.IsIncome == null || x.IsIncome == isIncome)
                            && (x.LegalForm == null || x.LegalForm == legalForm))
                .ToArray();
        }

        /// <summary>
        /// Operation types of outgoing bank payments. canBePlanned keeps only those that can be
        /// planned; forCurrentOrganization keeps only those that apply to the current
        /// organization's legal form.
        /// </summary>
        public MobileOperationType[] GetOperationTypesForPlannedPayments(bool canBePlanned, bool forCurrentOrganization = false)
        {
            // The organization is read only when its legal form filters the list: list rows call this once each.
            var legalForm = forCurrentOrganization ? organizationRepository.Value.Get()?.LegalForm : null;
            return OperationTypes
                .Where(x => x.FormOfMoney == MobileFormOfMoney.Bank && !x.IsIncome)
                .Where(x => !canBePlanned || x.CanBePlanned)
                .Where(x => !forCurrentOrganization || x.ExactLegalForm == null || x.ExactLegalForm == legalForm)
                .ToArray();
        }

        public MobileOperationType GetOperationTypeByPlannedPayment(PlannedPayment plannedPayment)
        {
            return GetOperationTypesForPlannedPayments(false)
                .FirstOrDefault(x => x.Key == plannedPayment.OperationTypeCode);
        }

        public MobileOperationType GetOperationTypeByKdrLine(KdrLine kdrLine)
        {
            return OperationTypes
                .FirstOrDefault(x => x.Key == kdrLine.OperationTypeCode
                                     && x.FormOfMoney == kdrLine.FormOfMoney
                                     && x.IsIncome == !kdrLine.IsCredit);
        }

        private MobileOperationType[] OperationTypes =>
            references?.OperationTypeReference ?? new MobileOperationType[0];

        private MobileKdrDocumentType[] DocumentTypes =>
            references?.KdrDocumentTypeReference ?? new MobileKdrDocumentType[0];

        /// <summary>
        /// Lists never fetched, or fetched more than a day ago, are due for update.
        /// </summary>
        private bool ItsTimeForUpdate()
        {
            if (references == null)
                return true;

            var updateTime = applicationKeyValueStorage.GetDateOrNull(ReferencesTimeToUpdateKey);
            if (updateTime == null)
                return true;

            return (DateTimeHelpers.Now - updateTime.Value).TotalSeconds > CacheTimeSeconds;
        }
    }
}
