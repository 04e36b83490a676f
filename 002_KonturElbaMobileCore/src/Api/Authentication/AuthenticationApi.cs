/*
 * Wraps the server's mobile authentication endpoints: existence checks, password login,
 * second-step completion by push or SMS code, resends, password recovery and push logout. A
 * non-success Login result carries the server's saga token. That token is what
 * CompletePushAuthentication, CompleteSmsAuthentication and the resend calls take to continue the
 * flow. Each success path builds an AuthenticationContext from the returned session, while
 * failures carry only the server's result code and messages. The awaited calls use
 * ConfigureAwait(false), so their continuations do not resume on the caller's context.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login;
using static Kontur.Elba.Mobile.Core.Helpers.CoreHelpers;
using static Kontur.Elba.Mobile.Core.Helpers.StringHelpers;

namespace Kontur.Elba.Mobile.Core.Api.Authentication
{
	public class AuthenticationApi : IAuthenticationApi
    {
		private readonly IElbaEndpoint elba;
		private readonly IDeviceInfo deviceInfo;
		private readonly PushNotificationsSettingsStore pushNotificationsSettingsStore;

		public AuthenticationApi(IElbaEndpoint elba, IDeviceInfo deviceInfo,
			PushNotificationsSettingsStore pushNotificationsSettingsStore)
		{
			this.elba = elba;
			this.deviceInfo = deviceInfo;
			this.pushNotificationsSettingsStore = pushNotificationsSettingsStore;
		}
		
		public async Task<bool> DoesUserExist(string email)
		{
			bool userExists = await elba.PostTo("AccessControl/MobileAuthentication/DoesUserExist")
				.WithQuery("email", email)
				.ExecuteAsync<bool>()
				.ConfigureAwait(false);
			return userExists;
		}

		/// <summary>
		/// The device hardware id goes in the JSON body alongside the credentials.
		/// </summary>
		public async Task<AuthenticationResult> Login(string login, string password)
		{
			var result = await elba
				.PostTo("AccessControl/MobileAuthentication/Login")
				.WithJsonBody(
					new MobileLoginRequest
					{
						Login = login,
						Password = password,
						DeviceHardwareId = deviceInfo.GetDeviceHardwareId()
					})
				.ExecuteAsync<MobileLoginResponse>()
				.ConfigureAwait(false);
			// Any non-success code returns without a session. It carries the server's error
			// message, the other phones' names and the saga token.
			if (result.AuthenticationResult != MobileLoginResponse.Result.Success)
			{
				return new AuthenticationResult
				{
					Result = result.AuthenticationResult,
					ErrorMessage = result.ErrorMessage,
					OtherPhonesNames = result.OtherPhonesNames,
					SagaToken = result.SagaToken
				};
			}

			var session = result.Session;
			// A missing organization id becomes the default Guid here through GetValueOrDefault,
			// whereas the push and SMS completions use GetValueOrDie instead.
			return new AuthenticationResult
			{
				Authentication = new AuthenticationContext(session.AbonentId, session.OrganizationId.GetValueOrDefault(), result.Session.UserId, new RememberToken(session.RememberToken), result.UserType),
				Result = MobileLoginResponse.Result.Success
			};
		}

		public async Task<AuthenticationResult> CompletePushAuthentication(string sagaToken)
		{
			var result = await elba.PostTo("AccessControl/MobileAuthentication/CompletePushAuthentication")
				.WithQuery("sagaToken", sagaToken)
				.ExecuteAsync<MobileLoginResponse>()
				.ConfigureAwait(false);
			// Unlike Login, failures here copy only the result code and error message, leaving the
			// saga token and phone names unset.
			if (result.AuthenticationResult != MobileLoginResponse.Result.Success)
				return new AuthenticationResult
				{
					Result = result.AuthenticationResult,
					ErrorMessage = result.ErrorMessage,
				};

			var session = result.Session;
			return new AuthenticationResult
			{
				Authentication = new AuthenticationContext(session.AbonentId, session.OrganizationId.GetValueOrDie(), session.UserId, new RememberToken(session.RememberToken), result.UserType),
				Result = MobileLoginResponse.Result.Success
			};
		}

		public Task ResendPush(string sagaToken)
		{
			return elba.PostTo("AccessControl/MobileAuthentication/ResendPush")
				.WithQuery("sagaToken", sagaToken)
				.ExecuteAsync();
		}

		public Task RecoverPassword(string email)
		{
			return elba.PostTo("AccessControl/MobileAuthentication/RecoverPassword")
				.WithQuery("email", email)
				.ExecuteAsync();
		}

		/// <summary>
		/// The saga token and SMS code travel as query parameters, not in a JSON body.
		/// </summary>
		public async Task<AuthenticationResult> CompleteSmsAuthentication(string sagaToken, string smsCode)
		{
			var result = await elba.PostTo("AccessControl/MobileAuthentication/CompleteSmsAuthentication")
				.WithQuery("sagaToken", sagaToken)
				.WithQuery("smsCode", smsCode)
				.ExecuteAsync<MobileLoginResponse>()
				.ConfigureAwait(false);
			if (result.AuthenticationResult != MobileLoginResponse.Result.Success)
				return new AuthenticationResult
				{
					Result = result.AuthenticationResult,
					ErrorMessage = result.ErrorMessage,
				};

			var session = result.Session;
			return new AuthenticationResult
			{
				Authentication = new AuthenticationContext(session.AbonentId, session.OrganizationId.GetValueOrDie(), session.UserId, new RememberToken(session.RememberToken), result.UserType),
				Result = MobileLoginResponse.Result.Success
			};
		}

		public Task ResendSms(string sagaToken)
		{
			return elba.PostTo("AccessControl/MobileAuthentication/ResendSms")
				.WithQuery("sagaToken", sagaToken)
				.ExecuteAsync();
		}

	    public Task PushLogout(Guid userId)
	    {
	        // The GCM token from the push settings store serves as the device id for the logout
	        // request.
	        var deviceId = this.pushNotificationsSettingsStore.GetOrCreate().GcmToken;
	        if (deviceId.IsFilled())
	            return elba.PostTo("AccessControl/MobileAuthentication/PushLogout")
			       .WithQuery("userId", userId.ToString())
			       .WithQuery("deviceId", deviceId)
			       .ExecuteAsync();

	        // When no token is filled, no request is sent and an already completed task is
	        // returned, so callers can await this either way.
	        return Task.FromResult<bool>(false);
	    }

	    /// <summary>
	    /// Passes inn unchanged as a query parameter and returns the server's boolean answer.
	    /// </summary>
	    public async Task<bool> DoesOrganizationExistsInFocus(string inn)
	    {
	        bool organizationExists = await elba.PostTo("AccessControl/MobileAuthentication/DoesOrganizationExistsInFocus")
	            .WithQuery("inn", inn)
	            .ExecuteAsync<bool>()
	            .ConfigureAwait(false);
	        return organizationExists;
	    }
    }
}
