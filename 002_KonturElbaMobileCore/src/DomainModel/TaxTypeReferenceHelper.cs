/*
 * Gives the caption for a tax type, or a fixed "nothing selected" text when no type is set.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    public static class TaxTypeReferenceHelper
    {
        public static string GetTaxTypeName(MobileTaxType? taxType)
        {
            return taxType.HasValue ? TaxTypeReference.Get(taxType.Value).Caption : "Ничего не выбрано";
        }
    }
}
