// Stand-in for the app's backend server: the one-time web login link that every "open in the web" of the app asks for.
using System;
using System.Collections.Generic;

namespace StubServer
{
	/// <summary>
	/// AccessControl/MobileOneTimeToken/GenerateForUser: a new one-time token for the caller's account, as a login link
	/// on the address the app called; the app adds its page after "&amp;" (name=…, returnUrl=…).
	/// </summary>
	public static class OneTimeTokenApi
	{
		public const string LoginPath = "/AccessControl/OneTimeLogin";

		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			routes["GET AccessControl/MobileOneTimeToken/GenerateForUser"] = c =>
			{
				var account = c.RequireAccount();
				var token = Guid.NewGuid().ToString("N");
				c.State.OneTimeTokens[token] = account;
				// CreateLoginLinkResult in the app: { LoginUrl }.
				return new Dictionary<string, string> { { "LoginUrl", c.BaseUrl + LoginPath + "?token=" + token } };
			};
		}
	}

	public partial class ServerState
	{
		/// <summary>The one-time web login tokens handed out, with the account each logs in.</summary>
		public Dictionary<string, Account> OneTimeTokens { get; } = new Dictionary<string, Account>();
	}
}
