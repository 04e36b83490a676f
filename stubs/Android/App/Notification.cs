// Stand-in for Android.App.Notification, NotificationManager, NotificationChannel and their enums (Mono.Android): notifications the app posts are kept for a runner to show and tap.
using System;
using System.Collections.Generic;

namespace Android.App
{
	public class Notification : Java.Lang.Object
	{
		internal Notification()
		{
		}

		public string ContentTitle { get; internal set; }

		public string ContentText { get; internal set; }

		public string BigText { get; internal set; }

		public string ChannelId { get; internal set; }

		public PendingIntent ContentIntent { get; internal set; }

		public bool AutoCancel { get; internal set; }

		public int SmallIcon { get; internal set; }

		public int Color { get; internal set; }

		public int Priority { get; internal set; }

		public int Defaults { get; internal set; }

		public bool Progress { get; internal set; }

		/// <summary>The action buttons: title and what pressing sends.</summary>
		public IReadOnlyList<KeyValuePair<string, PendingIntent>> Actions { get; internal set; } = new KeyValuePair<string, PendingIntent>[0];

		public override string ToString()
		{
			return ContentTitle + ": " + ContentText;
		}
	}

	public class NotificationManager : Java.Lang.Object
	{
		static readonly Dictionary<int, Notification> posted = new Dictionary<int, Notification>();
		static readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

		internal static void Reset()
		{
			lock (posted)
				posted.Clear();
			lock (channels)
				channels.Clear();
		}

		internal NotificationManager()
		{
		}

		internal static IReadOnlyDictionary<int, Notification> Posted
		{
			get
			{
				lock (posted)
					return new Dictionary<int, Notification>(posted);
			}
		}

		public void Notify(int id, Notification notification)
		{
			lock (posted)
				posted[id] = notification;
		}

		public void Cancel(int id)
		{
			lock (posted)
				posted.Remove(id);
		}

		public void CancelAll()
		{
			lock (posted)
				posted.Clear();
		}

		public void CreateNotificationChannel(NotificationChannel channel)
		{
			lock (channels)
			{
				// A channel whose id exists already stays as it was, whereas Android updates its
				// name and description from the new one.
				if (!channels.ContainsKey(channel.Id))
					channels[channel.Id] = channel;
			}
		}

		public bool AreNotificationsEnabled()
		{
			// Always true in this stub, whereas Android answers from the user's notification
			// settings.
			return true;
		}
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance)
		{
			Id = id;
			Name = name;
			Importance = importance;
		}

		public string Id { get; }

		public string Name { get; }

		public NotificationImportance Importance { get; }

		public string Description { get; set; }
	}

	public enum NotificationImportance
	{
		None = 0,
		Min = 1,
		Low = 2,
		Default = 3,
		High = 4,
		Max = 5,
	}

	[Flags]
	public enum NotificationDefaults
	{
		Sound = 1,
		Vibrate = 2,
		Lights = 4,
		All = -1,
	}

	public enum NotificationPriority
	{
		Min = -2,
		Low = -1,
		Default = 0,
		High = 1,
		Max = 2,
	}
}
