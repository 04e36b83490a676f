/*
 * A process-wide static slot holding one shared OAuth2 authenticator.
 */
using Xamarin.Auth;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    internal class AuthenticationState
    {
        public static OAuth2Authenticator Authenticator;
    }
}
