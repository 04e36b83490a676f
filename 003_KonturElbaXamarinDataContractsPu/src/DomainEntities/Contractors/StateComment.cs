namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors
{
    // Перенесено из реквизитов, но используется только контрагентами
    public enum StateComment
    {
        OLD, NEW, DELETE,

        Active = NEW,
        Deleted = DELETE,
    }
}
