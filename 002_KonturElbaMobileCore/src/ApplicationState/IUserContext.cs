namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    /// <summary>
    /// The id of the current user.
    /// </summary>
    public interface IUserContext : IGenericContext<IUserContext>
    {
    }
}
