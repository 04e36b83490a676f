// Stand-in for Xamarin.Android.Net.AndroidClientHandler (Mono.Android): the platform HTTP handler; here .NET's own, with the requests in flight counted for a runner.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
	public class AndroidClientHandler : HttpClientHandler
	{
		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			global::Android.Runtime.Platform.HttpRequestStarted();
			try
			{
				return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
			}
			finally
			{
				global::Android.Runtime.Platform.HttpRequestEnded();
			}
		}
	}
}
