/*
 * Legal form values 0 to 3. The aliases fall only on IP and UL, so every alias resolves to 0 or 1.
 * For example, OOO equals UL and the Cyrillic alias equals IP.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public enum MobileLegalFormType
    {
        IP = 0,
        UL = 1,

        LteOooOrIp = 2,
        LegalService = 3,

        Ip = IP,
        ИндивидуальныйПредприниматель = IP,
        NaturalPerson = IP,
        Person = IP,
        Individual = IP,
        ForIndividual = IP,
        Entrepreneur = IP,
        Ul = UL,
        LegalPerson = UL,
        LegalEntity = UL,
        LegalFirm = UL,
        JuridicalPerson = UL,
        Legal = UL,
        OOO = UL,
    }
}
