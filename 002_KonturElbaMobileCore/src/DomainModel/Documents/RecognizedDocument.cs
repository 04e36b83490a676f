/*
 * Keeps one recognition result as a stored record. The recognized document, its contractor, its
 * items and the recognition info are each held as a JSON string column and exposed through a typed
 * property marked Ignore. Every getter deserializes a new object on each read, so changes to it
 * persist only once it is assigned back through the setter, which reserializes it. Each getter
 * first fills a null or empty backing string with a default, so a read can change the entity.
 */
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
    [Table("RecognizedDocuments")]
    public class RecognizedDocument : OrganizationEntity
    {
        [Ignore]
        public RecognitionResult<MobileDocument> Document
        {
            get
            {
                if (string.IsNullOrEmpty(DocumentValue))
                    DocumentValue = JsonSerializer.SerializeToString(new RecognitionResult<MobileDocument>());
                return JsonSerializer.Deserialize<RecognitionResult<MobileDocument>>(DocumentValue);
            }
            set => DocumentValue = JsonSerializer.SerializeToString(value);
        }

        [Ignore]
        public RecognitionResult<MobileContractor> Contractor
        {
            get
            {
                if (string.IsNullOrEmpty(ContractorValue))
                    ContractorValue = JsonSerializer.SerializeToString((RecognitionResult<MobileContractor>)null);
                return JsonSerializer.Deserialize<RecognitionResult<MobileContractor>>(ContractorValue);
            }
            set => ContractorValue = JsonSerializer.SerializeToString(value);
        }

        public long LocalUpdated { get; set; }

        [Ignore]
        public RecognitionResult<MobileDocumentItem>[] DocumentItems
        {
            get
            {
                if (string.IsNullOrEmpty(DocumentItemsValue))
                    DocumentItemsValue = JsonSerializer.SerializeToString(new RecognitionResult<MobileDocumentItem>[0]);
                return JsonSerializer.Deserialize<RecognitionResult<MobileDocumentItem>[]>(DocumentItemsValue);
            }
            set => DocumentItemsValue = JsonSerializer.SerializeToString(value);
        }

        [Ignore]
        public MobileDocumentRecognitionInfo Info
        {
            get
            {
                if (string.IsNullOrEmpty(InfoValue))
                    InfoValue = JsonSerializer.SerializeToString(new MobileDocumentRecognitionInfo());
                return JsonSerializer.Deserialize<MobileDocumentRecognitionInfo>(InfoValue);
            }
            set => InfoValue = JsonSerializer.SerializeToString(value);
        }

        public string InfoValue { get; set; }
        public string DocumentValue { get; set; }
        public string DocumentItemsValue { get; set; }
        public string ContractorValue { get; set; }
        /// <summary>
        /// Sum is a plain column beside the JSON ones, so it can be read without deserializing
        /// anything.
        /// </summary>
        public decimal? Sum { get; set; }

        public string FakeFieldForUpdate1 { get; set; } = null;
    }
}
