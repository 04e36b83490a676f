using System.Threading;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Network
{
    /// <summary>
    /// Sends a request over the network as it is, to the endpoint it was made for.
    /// </summary>
    public interface IHttpTransport
    {
        Task<ElbaHttpResponse> ExecuteAsync(HttpRequest request, CancellationToken cancellationToken);
    }
}
