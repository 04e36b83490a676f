/*
 * Payment contractor kinds with explicit values 0 to 4, OurContractors through OtherPerson.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments
{
    public enum MobileContractorType
    {
        OurContractors = 0,
        StaffMember = 1,
        Entrepreneur = 2,
        Person = 3,
        OtherPerson = 4,
    }
}
