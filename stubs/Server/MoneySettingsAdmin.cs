// Stand-in for the app's backend server: the test-only calls of money, own requisites and settings (what the web does there).
using System;

namespace StubServer
{
	public sealed partial class BackendServer
	{
		/// <summary>Deletes the account, as "delete account" on the web does: the app's next call answers 403.</summary>
		public void DeleteAccount(string email)
		{
			lock (State)
				State.Accounts.Delete(State.RequireAccount(email));
		}

		/// <summary>/stub/account-deletion/{email} (POST): DeleteAccount.</summary>
		private object MoneySettingsAdmin(string method, string[] segments, Call call)
		{
			if (segments[0] == "account-deletion" && segments.Length == 2 && method == "POST")
			{
				DeleteAccount(segments[1]);
				return null;
			}
			throw new ApiException(404, null);
		}
	}
}
