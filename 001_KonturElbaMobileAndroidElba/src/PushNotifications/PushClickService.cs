/*
 * Handles taps on push notifications and the accept and decline buttons of push-login
 * notifications, all delivered as intents built by PushListenerService. Each intent carries the
 * original message fields in a bundle under NOTIFICATION_DATA, plus an action-type string. A click
 * goes to the running app's PushNotificationProcessor. When the app is not running, a click opens
 * an offer URL or the splash activity instead. An auth answer is sent to the server and may
 * navigate to the login or cancel screen. Dependencies are pulled from the application container
 * into static fields on first use and kept across service instances.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.Core.Api.Authentication;
using Kontur.Elba.Mobile.Core.Api.Exceptions;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using SimpleContainer;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
    [Service(Exported = false)]
    public class PushClickService : IntentService
    {
        public const string NOTIFICATION_DATA = "data";

        /// <summary>
        /// These are the action-type values that PushListenerService puts under KEY. Any other
        /// value makes OnHandleIntent do nothing.
        /// </summary>
        public static class ActionType
        {
            public const string KEY = "action_type_key";
            public const string CLICK = "click";
            public const string PUSH_AUTH_ACCEPT = "push_auth_accept";
            public const string PUSH_AUTH_DECLINE = "push_auth_decline";
        }

        /// <summary>
        /// Resolved lazily from ElbaApplication.Container and kept for the life of the process.
        /// </summary>
        private static PushNotificationProcessor pushNotificationProcessor;
        private static IMobilePushAuthenticationApi mobilePushAuthenticationApi;
        private static IScreenNavigator gotoExecutor;

        /// <summary>
        /// IntentService calls this on a worker thread, one intent at a time. Type must be an
        /// integer string in the bundle, or int.Parse throws. The app counts as running only when
        /// the container exists and an activity is current.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            var mainNotificationData = intent.GetBundleExtra(NOTIFICATION_DATA);
            var type = (MobilePushNotificationType) int.Parse(mainNotificationData.GetString("Type"));
            var dataString = mainNotificationData.GetString("Data");
            var actionType = intent.GetStringExtra(ActionType.KEY);
            var inApplication = ElbaApplication.Container != null && ActivityKeeper.Instance.Activity != null;
            // Stores the service as a context so that code reached from here can find one even
            // when no activity exists.
            ContextKeeper.Instance.Save(this, ContextSave.Service);
            Console.WriteLine($"inApplication: {inApplication}");
            if (actionType == ActionType.CLICK)
                HandlePushClick(inApplication, type, dataString, mainNotificationData);
            else if (actionType == ActionType.PUSH_AUTH_ACCEPT || actionType == ActionType.PUSH_AUTH_DECLINE)
            {
                HandlePushAuthAnswer(intent, inApplication, actionType, dataString);
            }
        }

        private void HandlePushClick(bool inApplication, MobilePushNotificationType type, string dataString, Bundle notificationData)
        {
            if (inApplication)
            {
                InitNotificationProcessor();
                // Records the model type of the current activity in a static property of the
                // processor before OnClick runs. The value is null when the activity is not an
                // IBaseElbaActivity.
                PushNotificationProcessor.CurrentViewModelType = (ActivityKeeper.Instance.Activity as IBaseElbaActivity)?.GetModel()?.GetType();
                pushNotificationProcessor.OnClick(type, dataString, inApplication: true);
            }
            else
            {
                // With the app closed, offer and read-receipt pushes whose data has a Url open
                // that URL in a browser and stop. NewTask is required because the activity is
                // started from a service. Every other case falls through to the splash activity.
                if (type == MobilePushNotificationType.SpecialOffer || type == MobilePushNotificationType.ReadReceiptsToSupport)
                    if (dataString.IsFilled())
                    {
                        var offerData = JsonSerializer.Deserialize<PushNotificationProcessor.SpecialOfferData>(dataString);
                        if (offerData.Url != null)
                        {
                            var webIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(offerData.Url));
                            webIntent.AddFlags(ActivityFlags.NewTask);
                            StartActivity(webIntent);
                            return;
                        }
                    }

                // The whole original bundle is handed to the splash activity under the "pushdata"
                // key.
                var intent = new Intent(this, typeof(StartSplashActivity))
                    .AddFlags(ActivityFlags.NewTask)
                    .PutExtra("pushdata", notificationData);
                StartActivity(intent);
            }
        }

        private void HandlePushAuthAnswer(Intent intent, bool inApplication, string pushActionType, string dataString)
        {
            // PushListenerService puts this id on the intent. A value of -1 means it is absent,
            // and then no notification is cancelled.
            var id = intent.GetIntExtra("push_auth_notification_id_key", -1);
            if (id != -1)
                StandardNotificationBuilder.CancelNotification(this, id);
            // The service may run in a fresh process with no container, so the container is built
            // before any dependency is read.
            if (ElbaApplication.Container == null)
                Infrastructure.ContainerBuilder.Build(this, true);
            InitPushClickActionDependencies();
            var answer = pushActionType == ActionType.PUSH_AUTH_ACCEPT;
            var pushData = JsonSerializer.Deserialize<PushNotificationProcessor.PushData>(dataString);
            // The call is not awaited, and the continuation handles errors. An
            // AuthenticationException of exactly that type among the inner exceptions sends the
            // user to the login screen. Any other exceptions are marked handled so they do not
            // surface as unobserved.
            mobilePushAuthenticationApi.ApprovePushAuthentication(pushData.SagaToken, answer).ContinueWith(it =>
            {
                if (it.Exception != null)
                {
                    if (it.Exception.InnerExceptions.Any(x => x.GetType() == typeof(AuthenticationException)))
                    {
                        HandleAuthenticationException();
                    }
                    else
                    {
                        it.Exception.Handle(exception => true);
                    }
                }
                // A ContinueWith continuation runs only after the task has finished, so
                // IsCompleted is true here. As a result, a decline shows the cancel screen whether
                // or not the call failed.
                if (it.IsCompleted && !answer)
                    ShowCancelScreen(inApplication);
            }).FireAndForget();
        }

        private void HandleAuthenticationException()
        {
            gotoExecutor.GoTo(PreloginScreenHelper.ModelType, ScreenHistory.RemovePrevious, new AlertData
            {
                Message = "Пожалуйста, введите пароль заново",
            }, null, true, false);
        }

        /// <summary>
        /// Inside the running app the back stack is cleared; otherwise RemoveMe is used instead.
        /// </summary>
        private void ShowCancelScreen(bool inApplication)
        {
            gotoExecutor.GoTo(typeof(OnlyCancelPushLoginViewModel),
                inApplication ? ScreenHistory.ClearStack : ScreenHistory.RemoveMe,
                null, null, false, false);
        }

        /// <summary>
        /// Fills each static dependency only once. The container must already exist when this runs.
        /// </summary>
        private void InitPushClickActionDependencies()
        {
            var container = ElbaApplication.Container;
            if (mobilePushAuthenticationApi == null)
                mobilePushAuthenticationApi = container.Get<IMobilePushAuthenticationApi>();
            if (gotoExecutor == null)
                gotoExecutor = container.Get<IScreenNavigator>();
        }

        private void InitNotificationProcessor()
        {
            if (pushNotificationProcessor == null)
                pushNotificationProcessor = ElbaApplication.Container.Get<PushNotificationProcessor>();
        }
    }
}
