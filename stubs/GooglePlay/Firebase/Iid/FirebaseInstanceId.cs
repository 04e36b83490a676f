// Stand-in for Firebase.Iid.FirebaseInstanceId and FirebaseInstanceIdService (Xamarin.Firebase.Iid): the app instance's id and push token, made on the device and kept in its preferences.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Iid
{
	public class FirebaseInstanceId : Java.Lang.Object
	{
		const string PreferencesName = "firebase_instance_id";
		const string TokenKey = "token";

		static readonly object sync = new object();

		FirebaseInstanceId()
		{
		}

		public static FirebaseInstanceId Instance
		{
			get { return new FirebaseInstanceId(); }
		}

		static ISharedPreferences Preferences
		{
			get { return Application.Context.GetSharedPreferences(PreferencesName, FileCreationMode.Private); }
		}

		/// <summary>The push token; a new random one is made the first time (and after DeleteInstanceId).</summary>
		public string Token
		{
			get
			{
				lock (sync)
				{
					var token = Preferences.GetString(TokenKey, null);
					if (token == null)
					{
						token = Guid.NewGuid().ToString("N") + ":" + Guid.NewGuid().ToString("N");
						Preferences.Edit().PutString(TokenKey, token).Commit();
					}
					return token;
				}
			}
		}

		public string GetToken(string authorizedEntity, string scope)
		{
			return Token;
		}

		/// <summary>Drops the instance id and its token; the next Token is a new one.</summary>
		public void DeleteInstanceId()
		{
			lock (sync)
				Preferences.Edit().Remove(TokenKey).Commit();
		}
	}

	public class FirebaseInstanceIdService : Service
	{
		public const string TokenRefreshAction = "com.google.firebase.INSTANCE_ID_EVENT";

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		public virtual void OnTokenRefresh()
		{
		}

		/// <summary>A token refresh event from the platform runs OnTokenRefresh in the background.</summary>
		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			if (intent != null && intent.Action == TokenRefreshAction)
				Android.Runtime.Platform.RunInBackground(OnTokenRefresh);
			return StartCommandResult.NotSticky;
		}
	}
}
