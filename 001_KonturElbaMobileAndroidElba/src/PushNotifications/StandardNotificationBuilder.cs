/*
 * Builds and posts Android notifications from a Data description. That description covers the
 * title, the text shown as expandable big text, optional sound and vibration, a tap intent, action
 * buttons, an indeterminate progress bar and, on API 24+, a direct-reply action. When no id is
 * given, one is derived from the title and text, so the same content replaces its earlier
 * notification. On API 26+ every notification is posted to a single high-importance channel.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
    public static class StandardNotificationBuilder
    {
        /// <summary>
        /// Fixed id shared by the debug progress and debug success notifications, so each replaces
        /// the other.
        /// </summary>
        public const int GuidOfDebugPushNotification = 15;

        /// <summary>
        /// Maps the title joined with the text to an id for the life of the process. It is guarded
        /// by idsLockObject so that concurrent callers get consistent ids.
        /// </summary>
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly object idsLockObject = new object();

        public static void CancelNotification(Context context, int id)
        {
            ((NotificationManager) context.GetSystemService(Context.NotificationService))
                .Cancel(id);
        }

        public static void Notification(Data data)
        {
            var notificationBuilder = new NotificationCompat.Builder(data.Context);

            // Defaults start at 0, meaning no sound and no vibration, and flags are OR-ed in. Data
            // enables both unless they are set to false.
            var defaults = 0;
            if (data.Sound)
                defaults |= (int) NotificationDefaults.Sound;

            if (data.Vibrate)
                defaults |= (int) NotificationDefaults.Vibrate;

            notificationBuilder.SetDefaults(defaults)
                .SetSmallIcon(Resource.Drawable.icon)
                .SetContentTitle(data.Title.EmptyIfNull())
                .SetContentText(data.Text.EmptyIfNull())
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(data.Text))
                .SetAutoCancel(true)
                .SetPriority((int)NotificationPriority.High)
                .SetColor(UIHelpersAndroid.GetColorCrossplatform(data.Context, Resource.Color.ks_blue));
            SetActions(notificationBuilder, data.Actions, data.Context);
            AddRemoteInputIfCan(notificationBuilder, data);

            if (data.PendingIntent != null)
                notificationBuilder.SetContentIntent(data.PendingIntent);

            // With indeterminate set to true, the 50/50 values are ignored and an animated bar is
            // shown.
            if (data.Progress)
                notificationBuilder.SetProgress(50, 50, true);

            // Example: "A"+"b" first gets 1, then "C"+"d" gets the current max 1 plus 1, which is
            // 2. Posting "A"+"b" again reuses 1 and replaces the first notification.
            if (!data.Id.HasValue)
            {
                lock (idsLockObject)
                {
                    var key = data.Title + data.Text;
                    if (ids.ContainsKey(key))
                    {
                        data.Id = ids[key];
                    }
                    else
                    {
                        var currentMax = 0;
                        if (ids.Any())
                            currentMax = ids.Max(x => x.Value);
                        var newId = currentMax + 1;
                        data.Id = newId;
                        ids.Add(key, newId);
                    }
                }
            }

            var notificationManager = (NotificationManager) data.Context.GetSystemService(Context.NotificationService);


            if ((int) Build.VERSION.SdkInt >= 26)
            {
                // Create the NotificationChannel, but only on API 26+ because
                // the NotificationChannel class is new and not in the support library
                string channelId = "ElbaMainChannel";
                // Creating a channel whose id already exists does not add a second channel, so
                // calling this on every post keeps a single channel.
                NotificationChannel channel = new NotificationChannel(channelId, "Уведомления", NotificationImportance.High);
                channel.Description = "Уведомления от Эльбы";
                notificationManager.CreateNotificationChannel(channel);
                notificationBuilder.SetChannelId(channelId);
            }

            // Id is set by now, either by the caller or from the map above.
            notificationManager.Notify(data.Id.Value, notificationBuilder.Build());
        }

        /// <summary>
        /// Adds a reply action with a text field only on API 24+ and only when a reply intent is
        /// set. DirectReplyKey is the key that the typed text is stored under.
        /// </summary>
        private static void AddRemoteInputIfCan(NotificationCompat.Builder builder, Data data)
        {
            if ((int) Build.VERSION.SdkInt < 24 || data.DirectReplyPendingIntent == null)
                return;
            var remoteInput = new RemoteInput.Builder(data.DirectReplyKey)
                .SetLabel("Введите сообщение")
                .Build();
            var action = new NotificationCompat.Action.Builder(Resource.Drawable.send_message_icon, "Ответить", data.DirectReplyPendingIntent)
                .AddRemoteInput(remoteInput)
                .SetAllowGeneratedReplies(true)
                .Build();
            builder.AddAction(action);
        }

        /// <summary>
        /// Adds one button per ActionData, in array order; when there are no actions, no buttons
        /// are added.
        /// </summary>
        private static void SetActions(NotificationCompat.Builder notificationBuilder, ActionData[] actions, Context context)
        {
            if (actions.IsEmpty())
                return;
            foreach (var actionData in actions)
            {
                notificationBuilder.AddAction(actionData.Icon, actionData.Text, actionData.Action);
            }
        }

        /// <summary>
        /// Title and Text may be null; for the title and content text, null is turned into an empty
        /// string.
        /// </summary>
        public class Data
        {
            public string Title { get; set; }
            public string Text { get; set; }
            public PendingIntent PendingIntent { get; set; }
            public Context Context { get; set; }
            public bool Sound { get; set; } = true;
            public bool Vibrate { get; set; } = true;
            public bool Progress { get; set; } = false;
            /// <summary>
            /// Null lets Notification derive the id from Title and Text and write it back here.
            /// </summary>
            public int? Id { get; set; }

            public ActionData[] Actions { get; set; }

            public string DirectReplyKey { get; set; }
            public PendingIntent DirectReplyPendingIntent { get; set; }
        }

        public class ActionData
        {
            public PendingIntent Action { get; set; }
            public string Text { get; set; }
            /// <summary>
            /// Drawable resource id shown on the button.
            /// </summary>
            public int Icon { get; set; }
        }
    }
}
