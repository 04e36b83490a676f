/*
 * Holds one line of a document, linked by DocumentId and placed by Position. It carries product
 * name, unit, quantity, price, optional discount and sum, VAT rate and optional product type.
 * Define adds an index on OrganizationId with DocumentId and another on DocumentId alone.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
    [Table("DocumentItem")]
    public class DocumentItem : OrganizationEntity, IDefineIndexes<DocumentItem>
    {
        public string ProductName { get; set; }

        /// <summary>
        /// Sum is nullable while Quantity and Price are not, so a missing sum reads as null rather
        /// than zero.
        /// </summary>
        public decimal? Sum { get; set; }
        public Guid DocumentId { get; set; }
        public int Position { get; set; }
        public long Updated { get; set; }
        public string UnitName { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal? Discount { get; set; }
        public MobileNdsRate NdsRate { get; set; }
        public MobileProductType? ProductType { get; set; }

        public string Rnpt { get; set; }
        public string UnitNameSearchIndex { get; set; }

        public string FakeFieldForUpdates5 { get; set; } = null;

        /// <summary>
        /// Not stored: the name recognition gives an item whose number repeats another item's.
        /// </summary>
        [Ignore]
        public bool DuplicatedNumber { get; set; }

        public void Define(IndexBuilder<DocumentItem> builder)
        {
            builder.Index(x => x.OrganizationId, x => x.DocumentId);
            builder.Index(x => x.DocumentId);
        }
    }
}
