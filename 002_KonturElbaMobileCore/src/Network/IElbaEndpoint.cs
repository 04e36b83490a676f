namespace Kontur.Elba.Mobile.Core.Network
{
    /// <summary>
    /// The application's server: requests sent through it carry the client's headers, cookies and
    /// current organization.
    /// </summary>
    public interface IElbaEndpoint : IHttpRequestExecutor
    {
    }
}
