/*
 * Group kinds: Product is 0 and Contractor is 1. The three aliases all equal Contractor.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public enum MobileGroupType
    {
        Product = 0,

        Contractor = 1,

        Contractors = Contractor,
        ContractorGroup = Contractor,
        ContractorOrGeneral = Contractor,
    }
}
