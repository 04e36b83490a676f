// Stand-in for Firebase.Messaging.FirebaseMessagingService and RemoteMessage (Xamarin.Firebase.Messaging): push messages delivered to the app as the platform's MESSAGING_EVENT intent.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
	public class FirebaseMessagingService : Service
	{
		public const string MessagingEventAction = "com.google.firebase.MESSAGING_EVENT";

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		public virtual void OnMessageReceived(RemoteMessage message)
		{
		}

		/// <summary>A message (the intent's extras are its data) is handed to OnMessageReceived in the background.</summary>
		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			if (intent != null && intent.Action == MessagingEventAction)
			{
				var message = new RemoteMessage(intent.Extras ?? new Bundle());
				Android.Runtime.Platform.RunInBackground(() => OnMessageReceived(message));
			}
			return StartCommandResult.NotSticky;
		}
	}

	public class RemoteMessage : Java.Lang.Object
	{
		readonly Bundle bundle;

		public RemoteMessage(Bundle bundle)
		{
			this.bundle = bundle;
		}

		/// <summary>The data payload: the string values of the message, without the "google." and "gcm." keys, "from" and "collapse_key".</summary>
		public IDictionary<string, string> Data
		{
			get
			{
				var data = new Dictionary<string, string>();
				foreach (var key in bundle.KeySet())
				{
					if (key.StartsWith("google.") || key.StartsWith("gcm.") || key == "from" || key == "collapse_key")
						continue;
					var value = bundle.GetString(key);
					if (value != null)
						data[key] = value;
				}
				return data;
			}
		}

		public string From
		{
			get { return bundle.GetString("from"); }
		}
	}
}
