/*
 * Remembers, for each operation type code, the document type code last set on a cash KdrLine of an
 * organization whose legal form is juridical person, and offers it back as the default for new
 * lines. The map is kept in memory and written to the application key-value storage under a fixed
 * key. The constructor loads it from storage, Update writes the whole map back after each change,
 * and GetKdrDocumentTypeCode reads only the in-memory copy until ReinitFromBase reloads it.
 */
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Kontur.Elba.Mobile.Core.Helpers;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineOperationTypeToDocumentTypeDefaultsProvider
    {
        public KdrLineOperationTypeToDocumentTypeDefaultsProvider(IApplicationKeyValueStorage keyValueStorage,
            OrganizationRepository organizationRepository)
        {
            this.keyValueStorage = keyValueStorage;
            this.organizationRepository = organizationRepository;
            // Loading here means the cache is never null once construction finishes.
            ReinitFromBase();
        }

        public void Update(KdrLine payment)
        {
            // Non-cash lines, other legal forms and lines without an operation type code leave the
            // stored defaults untouched.
            if (payment.FormOfMoney != MobileFormOfMoney.Cash)
                return;
            if (organizationRepository.Get().LegalForm != MobileLegalFormType.JuridicalPerson)
                return;
            if (!payment.OperationTypeCode.IsFilled())
                return;
            // A repeated code overwrites its earlier choice, so only the latest document type per
            // operation type is kept.
            if (cachedData.Data.ContainsKey(payment.OperationTypeCode))
                cachedData.Data[payment.OperationTypeCode] = payment.KdrDocumentTypeCode;
            else
                cachedData.Data.Add(payment.OperationTypeCode, payment.KdrDocumentTypeCode);
            // The entire map is serialized and saved on every accepted update, not just the
            // changed entry.
            keyValueStorage.Save(key, cachedData.SerializeToString());
        }

        /// <summary>
        /// Falls back to the first offered document type when the line has no operation type code,
        /// nothing is remembered for it, or the remembered code is not among documentTypes; First
        /// throws if documentTypes is empty.
        /// </summary>
        public string GetKdrDocumentTypeCode(KdrLine payment, MobileKdrDocumentType[] documentTypes)
        {
            if (!payment.OperationTypeCode.IsFilled())
                return documentTypes.First().Key;
            if (!cachedData.Data.ContainsKey(payment.OperationTypeCode))
                return documentTypes.First().Key;
            if (!documentTypes.Any(x => x.Key == cachedData.Data[payment.OperationTypeCode]))
                return documentTypes.First().Key;
            return cachedData.Data[payment.OperationTypeCode];
        }

        public void ReinitFromBase()
        {
            // A missing key yields an empty map, so lookups fall back to the first document type.
            cachedData = keyValueStorage.TryGet(key, out var data)
                ? data.Deserialize<KdrLineOperationTypeToDocumentTypeDefaultsData>()
                : new KdrLineOperationTypeToDocumentTypeDefaultsData();
        }

        private readonly IApplicationKeyValueStorage keyValueStorage;
        private readonly OrganizationRepository organizationRepository;
        private const string key = "KdrLineOperationTypeToDocumentTypeDefaultsData";
        private KdrLineOperationTypeToDocumentTypeDefaultsData cachedData;
    }
}
