using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    /// <summary>
    /// The id of the current abonent and the type of the current user.
    /// </summary>
    public interface IAbonentContext : IGenericContext<IAbonentContext>
    {
        MobileUserType? GetUserType();
    }
}
