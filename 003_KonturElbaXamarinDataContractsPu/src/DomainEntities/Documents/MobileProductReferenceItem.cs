/*
 * Product entry with a name, unit and type, where price, discount and amount are nullable doubles,
 * unlike the decimals on MobileDocumentItem.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public class MobileProductReferenceItem
    {
        public string Name { get; set; }

        public string Unit { get; set; }

        public double? Price { get; set; }

        public double? Discount { get; set; }

        public double? Amount { get; set; }

        public MobileProductType ProductType { get; set; }
    }
}
