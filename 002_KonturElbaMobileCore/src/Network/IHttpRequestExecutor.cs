using System.Threading;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Network
{
    /// <summary>
    /// Sends a request; the Get and PostTo extensions build requests on top of it.
    /// </summary>
    public interface IHttpRequestExecutor
    {
        Task<ElbaHttpResponse> ExecuteAsync(HttpRequest request, CancellationToken cancellationToken);
    }
}
