/*
 * Bundles one document with an array of document items so they can be edited together.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents
{
    public class MobileEditDocumentViewData
    {
        public MobileDocument Document { get; set; }
        public MobileDocumentItem[] Items { get; set; }
    }
}
