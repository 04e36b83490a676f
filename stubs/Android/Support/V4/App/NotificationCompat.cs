// Stand-in for Android.Support.V4.App.NotificationCompat and NotificationManagerCompat (Xamarin.Android.Support.Compat): builds the platform's notifications.
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
	public class NotificationCompat : Java.Lang.Object
	{
		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly List<KeyValuePair<string, PendingIntent>> actions = new List<KeyValuePair<string, PendingIntent>>();
			string title;
			string text;
			string bigText;
			string channelId;
			PendingIntent contentIntent;
			bool autoCancel;
			int smallIcon;
			int color;
			int priority;
			int defaults;
			bool progress;

			public Builder(Context context)
			{
				this.context = context;
			}

			public Builder SetContentTitle(string title)
			{
				this.title = title;
				return this;
			}

			public Builder SetContentText(string text)
			{
				this.text = text;
				return this;
			}

			public Builder SetStyle(Style style)
			{
				// Only a BigTextStyle's text is kept; any other style is dropped, while the real
				// builder applies it.
				var big = style as BigTextStyle;
				if (big != null)
					bigText = big.Text;
				return this;
			}

			public Builder SetDefaults(int defaults)
			{
				this.defaults = defaults;
				return this;
			}

			public Builder SetSmallIcon(int icon)
			{
				smallIcon = icon;
				return this;
			}

			public Builder SetAutoCancel(bool autoCancel)
			{
				this.autoCancel = autoCancel;
				return this;
			}

			public Builder SetPriority(int pri)
			{
				priority = pri;
				return this;
			}

			public Builder SetColor(int argb)
			{
				color = argb;
				return this;
			}

			public Builder SetContentIntent(PendingIntent intent)
			{
				contentIntent = intent;
				return this;
			}

			public Builder SetProgress(int max, int progress, bool indeterminate)
			{
				// Only the fact that progress was set is kept; max, progress and indeterminate are
				// ignored, while the real builder shows them.
				this.progress = true;
				return this;
			}

			public Builder SetChannelId(string channelId)
			{
				this.channelId = channelId;
				return this;
			}

			public Builder AddAction(int icon, string title, PendingIntent intent)
			{
				// The icon is dropped here; only the title and intent reach the notification.
				actions.Add(new KeyValuePair<string, PendingIntent>(title, intent));
				return this;
			}

			public Builder AddAction(Action action)
			{
				// Only the title and intent are kept; the action's icon and remote inputs do not
				// reach the notification as they do on Android.
				actions.Add(new KeyValuePair<string, PendingIntent>(action.Title, action.ActionIntent));
				return this;
			}

			public Notification Build()
			{
				return new Notification
				{
					ContentTitle = title,
					ContentText = text,
					BigText = bigText,
					ChannelId = channelId,
					ContentIntent = contentIntent,
					AutoCancel = autoCancel,
					SmallIcon = smallIcon,
					Color = color,
					Priority = priority,
					Defaults = defaults,
					Progress = progress,
					Actions = actions.ToArray(),
				};
			}
		}

		public abstract class Style : Java.Lang.Object
		{
		}

		public class BigTextStyle : Style
		{
			internal string Text { get; private set; }

			public BigTextStyle BigText(string cs)
			{
				Text = cs;
				return this;
			}
		}

		public class Action : Java.Lang.Object
		{
			Action(int icon, string title, PendingIntent intent, RemoteInput[] remoteInputs)
			{
				Icon = icon;
				Title = title;
				ActionIntent = intent;
				RemoteInputs = remoteInputs;
			}

			public int Icon { get; }

			public string Title { get; }

			public PendingIntent ActionIntent { get; }

			public RemoteInput[] RemoteInputs { get; }

			public class Builder : Java.Lang.Object
			{
				readonly int icon;
				readonly string title;
				readonly PendingIntent intent;
				readonly List<RemoteInput> inputs = new List<RemoteInput>();

				public Builder(int icon, string title, PendingIntent intent)
				{
					this.icon = icon;
					this.title = title;
					this.intent = intent;
				}

				public Builder AddRemoteInput(RemoteInput remoteInput)
				{
					inputs.Add(remoteInput);
					return this;
				}

				public Builder SetAllowGeneratedReplies(bool allowGeneratedReplies)
				{
					return this;
				}

				public Action Build()
				{
					return new Action(icon, title, intent, inputs.ToArray());
				}
			}
		}
	}

	public sealed class NotificationManagerCompat : Java.Lang.Object
	{
		readonly NotificationManager manager;

		NotificationManagerCompat(Context context)
		{
			manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
		}

		public static NotificationManagerCompat From(Context context)
		{
			return new NotificationManagerCompat(context);
		}

		public void CancelAll()
		{
			manager.CancelAll();
		}

		public bool AreNotificationsEnabled()
		{
			return manager.AreNotificationsEnabled();
		}
	}
}
