/*
 * Receives Firebase data messages and turns them into system notifications for an authenticated
 * user. Each notification's taps reach PushClickService through PendingIntents that carry the full
 * message data as a bundle. Push-login requests and errors also get accept and decline buttons,
 * unless a pin code screen is pending. A message is dropped when the user is not authenticated,
 * when that check throws, or when both caption and text are empty.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Messaging;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using SimpleContainer;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
    [Service(Exported = false)]
    [IntentFilter(new string[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushListenerService : FirebaseMessagingService
	{
        // Extra key that PushClickService reads to cancel the push-login notification after an
        // answer.
        public const string PUSH_AUTH_NOTIFICATION_ID_KEY = "push_auth_notification_id_key";
        // A fixed id lets the push-login notification be cancelled by id, and makes a newer one
        // replace an older one.
        private const int PUSH_AUTH_NOTIFICATION_ID = 999999554;

		// The service can start before the application has built its container, so it builds one
		// first. Any exception from the authentication check is logged and treated as not
		// authenticated.
		private bool CanShowNotification()
        {
            if (ElbaApplication.Container == null)
                ContainerBuilder.Build(this, true);
            var context = ElbaApplication.Container.Get<PersistentAuthenticationContext>();
            var log = ElbaApplication.Container.Get<ILog>();
            try
            {            
                return context.IsAuthenticated();            
            }
            catch (System.Exception exception)
            {
                log.Warning($"{GetType().Name} -> {nameof(CanShowNotification)}", exception);
                return false;
            }
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            var data = message.Data;
            if (!CanShowNotification())
                return;
            var mainCaption = data.GetStringOfNull("Caption");
            var mainText = data.GetStringOfNull("Text");
            if (mainCaption.IsEmpty() && mainText.IsEmpty())
                return;
            // Type must be an integer string; int.Parse throws when it is missing or not numeric.
            var type = (MobilePushNotificationType) int.Parse(data.GetStringOfNull("Type"));
            var clickPendingIntent = CreatePendingIntentForPushClickService(0, data, PushClickService.ActionType.CLICK);   
            var builder = new StandardNotificationBuilder.Data
            {
                Text = mainText,
                PendingIntent = clickPendingIntent,
                Context = this,
                Title = mainCaption,
            };
            // Buttons are offered only when no pin code has to be shown. Otherwise the
            // notification keeps just the click intent, and its id is derived from its title and
            // text.
            if (type == MobilePushNotificationType.PushAuthRequest || type == MobilePushNotificationType.PushAuthError)                           
                if (!IsDeviceUnderPinCode())
                {
                    var acceptIntent = CreatePendingIntentForPushClickService(1, data, PushClickService.ActionType.PUSH_AUTH_ACCEPT);
                    var declineIntent = CreatePendingIntentForPushClickService(2, data, PushClickService.ActionType.PUSH_AUTH_DECLINE);
                    // Decline comes first with icon -1, while accept keeps the default icon 0.
                    builder.Actions = new [] { new StandardNotificationBuilder.ActionData
                        {
                            Text = "Нет",
                            Action = declineIntent,
                            Icon = -1,
                        }, new StandardNotificationBuilder.ActionData
                        {
                            Text = "Да, это я",
                            Action = acceptIntent,
                        },
                    };
                    builder.Id = PUSH_AUTH_NOTIFICATION_ID;
                }
            StandardNotificationBuilder.Notification(builder);
        }

        private bool IsDeviceUnderPinCode()
        {
            var pinCodeService = ElbaApplication.Container.Get<IPinCodeService>();
            return pinCodeService.NeedToShow();
        }

        // Copies every message field into a bundle and targets PushClickService with the given
        // action type. Android does not compare extras when matching intents, so request codes 0,
        // 1 and 2 keep the click, accept and decline PendingIntents apart. OneShot lets each
        // PendingIntent fire only once. UpdateCurrent replaces the extras of a matching existing
        // PendingIntent.
        private PendingIntent CreatePendingIntentForPushClickService(int requestCode, IDictionary<string, string> data, string actionType)
        {
            var mainNotificationData = new Bundle();
            foreach (var pair in data)
                mainNotificationData.PutString(pair.Key, pair.Value);
            
            var intent = new Intent(this, typeof(PushClickService))
                .PutExtra(PushClickService.NOTIFICATION_DATA, mainNotificationData)
                .PutExtra(PushClickService.ActionType.KEY, actionType)
                .PutExtra(PUSH_AUTH_NOTIFICATION_ID_KEY, PUSH_AUTH_NOTIFICATION_ID);
            //нужен, чтобы служба стартовала повторно. Иначе при условии не убитого процесса - служба не вызывается на OnHandleIntent - создается впечатление, что ничего не работает
            if (actionType == PushClickService.ActionType.CLICK)
                intent.SetAction(System.DateTime.Now.Ticks.ToString());

            return PendingIntent.GetService(this, requestCode, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
        }
    }
}
