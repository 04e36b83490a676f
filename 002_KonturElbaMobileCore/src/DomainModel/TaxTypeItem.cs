/*
 * One tax type entry for the selection list. ExactIsCredit and ExactLegalForm are conditions that
 * TaxTypeReference.GetList matches; null means no condition.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    public class TaxTypeItem
    {
        public MobileTaxType TaxType { get; set; }
        public string Caption { get; set; }
        public bool UseInTax { get; set; }
        public bool? ExactIsCredit { get; set; }
        public MobileLegalFormType? ExactLegalForm { get; set; }
    }
}
