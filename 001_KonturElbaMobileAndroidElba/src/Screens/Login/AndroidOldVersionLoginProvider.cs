/*
 * Reads and clears a login stored in the private "BKOptions" shared preferences, fetching the
 * context through ContextKeeper again on each call.
 */
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Business.Login;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Login
{
	public class AndroidOldVersionLoginProvider: IAndroidOldVersionLoginProvider
	{
		public string GetLogin()
		{
			return getSharedPreferences().GetString("Login", string.Empty);
		}

		public void ClearLogin()
		{
			var sharedPreferenceEditor = getSharedPreferences().Edit();
			// Clear removes every key in "BKOptions", not just "Login", and nothing is written
			// until Commit runs.
			sharedPreferenceEditor.Clear();
			sharedPreferenceEditor.Commit();
		}

		private ISharedPreferences getSharedPreferences()
		{
			return ContextKeeper.Instance.SafetyGet(ContextGet.LoadResourceValues).GetSharedPreferences("BKOptions", FileCreationMode.Private);
		}
	}
}
