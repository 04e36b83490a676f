namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public enum MobileLegalFormType
    {
        IP = 0,
        UL = 1
    }
}
