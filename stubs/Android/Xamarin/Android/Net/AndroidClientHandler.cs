// Stand-in for Xamarin.Android.Net.AndroidClientHandler (Mono.Android): the platform HTTP handler; here .NET's own.
using System.Net.Http;

namespace Xamarin.Android.Net
{
	public class AndroidClientHandler : HttpClientHandler
	{
	}
}
