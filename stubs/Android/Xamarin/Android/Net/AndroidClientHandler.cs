// Stand-in for Xamarin.Android.Net.AndroidClientHandler (Mono.Android): the platform HTTP handler; here .NET's own, with the requests in flight counted for a runner, the device's host entries (Platform.MapHost) applied, and nothing sent for an app process that has ended.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
	public class AndroidClientHandler : HttpClientHandler
	{
		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// Work of an app process that has ended (still running in this .NET process) sends nothing: it waits, as if gone.
			if (global::Android.Runtime.Platform.FromEndedProcess)
				await Task.Delay(Timeout.Infinite, cancellationToken).ConfigureAwait(false);
			global::Android.Runtime.Platform.HttpRequestStarted();
			try
			{
				// A host the device's host entries name goes to the address there; the request keeps its Host header.
				var address = global::Android.Runtime.Platform.HostAddress(request.RequestUri.Host);
				if (address != null)
				{
					request.Headers.Host = request.RequestUri.Authority;
					request.RequestUri = new Uri(address, request.RequestUri.PathAndQuery);
				}
				return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
			}
			finally
			{
				global::Android.Runtime.Platform.HttpRequestEnded();
			}
		}
	}
}
