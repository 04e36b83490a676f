// Stand-in for Android.Content.ISharedPreferences and ISharedPreferencesEditor (Mono.Android): small key/value settings files.
using Android.Runtime;

namespace Android.Content
{
	public interface ISharedPreferences : IJavaObject
	{
		ISharedPreferencesEditor Edit();

		string GetString(string key, string defValue);
	}

	public interface ISharedPreferencesEditor : IJavaObject
	{
		ISharedPreferencesEditor Clear();

		bool Commit();

		ISharedPreferencesEditor PutString(string key, string value);

		ISharedPreferencesEditor Remove(string key);
	}
}
