// Stand-in for Xamarin.Auth.OAuth2Authenticator (Xamarin.Auth): an OAuth 2.0 sign-in flow (the app only keeps a reference to one).
namespace Xamarin.Auth
{
	public class OAuth2Authenticator
	{
	}
}
