/*
 * Keeps a list of strings as JSON in FilesValue and exposes it through the Files property, marked
 * Ignore. Reading Files first writes an empty JSON list into a null or empty FilesValue, then
 * returns a new deserialized list. Additions must therefore be assigned back to Files to be saved.
 */
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;

namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
    [Table("RecognizedDocumentFiles")]
    public class RecognizedDocumentFile : OrganizationEntity
    {
        [Ignore]
        public List<string> Files
        {
            get
            {
                if (string.IsNullOrEmpty(FilesValue))
                    FilesValue = JsonSerializer.SerializeToString(new List<string>());
                return JsonSerializer.Deserialize<List<string>>(FilesValue);
            }
            set => FilesValue = JsonSerializer.SerializeToString(value);
        }

        public string FilesValue { get; set; }
    }
}
