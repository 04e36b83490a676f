/*
 * Extends FulltextEntity with a document type, an optional date and a numeric Updated stamp,
 * stored as one full-text index entry.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
    public class DocumentFTSIndex : FulltextEntity
    {
        public MobileDocumentType Type { get; set; }
        public DateTime? Date { get; set; }
        public long Updated { get; set; }

        public string FakeFieldForUpdates3 { get; set; } = null;
    }
}
