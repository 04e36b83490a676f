namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    /// <summary>
    /// The id of the current organization.
    /// </summary>
    public interface IOrganizationContext : IGenericContext<IOrganizationContext>
    {
    }
}
