/*
 * Server calls for sign-in: existence checks, password login and recovery, and the SMS and push
 * confirmation and resend steps, which take a saga token, plus push logout by user id.
 */
using System;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Api.Authentication
{
	public interface IAuthenticationApi
	{
		Task<bool> DoesUserExist(string email);
		Task<AuthenticationResult> Login(string login, string password);
		Task RecoverPassword(string email);
		Task<AuthenticationResult> CompleteSmsAuthentication(string sagaToken, string smsCode);
		Task ResendSms(string sagaToken);
		Task<AuthenticationResult> CompletePushAuthentication(string sagaToken);
		Task ResendPush(string sagaToken);
		Task PushLogout(Guid userId);
		Task<bool> DoesOrganizationExistsInFocus(string inn);
	}
}
