/*
 * One line of a document, tied to its parent by DocumentId and ordered by Position, with quantity,
 * price, rate and optional sum and discount.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public class MobileDocumentItem : MobileOrganizationEntity
    {
        public string ProductName { get; set; }

        public string UnitName { get; set; }

        public decimal Quantity { get; set; }

        public decimal Price { get; set; }

        public MobileNdsRate NdsRate { get; set; }

        /// <summary>
        /// Nullable and stored as given; nothing here computes it from Quantity and Price.
        /// </summary>
        public decimal? Sum { get; set; }

        public Guid DocumentId { get; set; }

        public int Position { get; set; }

        public decimal? Discount { get; set; }

        public MobileProductType? ProductType { get; set; }

        public string Rnpt { get; set; }
    }
}
