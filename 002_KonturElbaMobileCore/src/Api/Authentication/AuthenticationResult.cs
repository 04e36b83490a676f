/*
 * Carries the outcome of an authentication call. On success only Authentication and Result are
 * set. On failure it holds Result and ErrorMessage, plus the phone names and saga token from
 * Login.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login;

namespace Kontur.Elba.Mobile.Core.Api.Authentication
{
	public class AuthenticationResult
	{
		public AuthenticationContext Authentication { get; set; }
		public MobileLoginResponse.Result Result;
		public string ErrorMessage { get; set; }
		public string[] OtherPhonesNames { get; set; }
        public string SagaToken { get; set; }
    }
}
