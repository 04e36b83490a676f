/*
 * Turns a document-list filter choice into the document types it covers.
 */
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public static class FilterDocumentTypeHelper
    {
        /// <summary>
        /// All expands to goods requests, goods invoices and divergence protocols; each of the
        /// other three entries maps to its own single type.
        /// </summary>
        private static readonly IDictionary<FilterDocumentType, MobileDocumentType[]> map = new Dictionary<FilterDocumentType, MobileDocumentType[]>()
        {
            { FilterDocumentType.All, new[] { MobileDocumentType.GoodsRequest, MobileDocumentType.GoodsInvoice, MobileDocumentType.DivergencesProtocol } },
            { FilterDocumentType.GoodsRequest, new[] { MobileDocumentType.GoodsRequest } },
            { FilterDocumentType.GoodsInvoice, new[] { MobileDocumentType.GoodsInvoice } },
            { FilterDocumentType.DivergencesProtocol, new[] { MobileDocumentType.DivergencesProtocol } },
        };

        /// <summary>
        /// A filter type missing from the map stands for the one document type of the same value.
        /// </summary>
        public static MobileDocumentType[] MapToTypes(this FilterDocumentType filterType)
        {
            // Example: an unmapped filter with underlying number 7 gives a one-element array
            // holding the document type numbered 7. A mapped filter returns the array stored in
            // the map itself, so changing it changes the mapping.
            return map.TryGetValue(filterType, out var types) ? types : new[] { (MobileDocumentType)filterType };
        }
    }
}
