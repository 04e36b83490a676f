// Stand-in for the app's backend server: the mobile endpoints of letters, the support chat's portal id, and the local database's actions.
using System;
using System.Collections.Generic;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace StubServer
{
	public static class CommunicationsApi
	{
		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			void Get(string path, Func<Call, object> handler) => routes["GET " + path] = handler;

			// The chat service's access token of the user (#1).
			Get("MobileGetPortalId/Get", c =>
			{
				var account = c.RequireAccount();
				return new MobileGetPortalIdResult { AccessToken = c.State.Chat.TokenOf(account.UserId), AuthSid = account.UserId.ToString("N") };
			});
		}
	}
}
