/*
 * Handles the synchronization command that refreshes push settings on Android. For non-manager
 * users it starts a background save and returns at once. The save fetches a Firebase token on an
 * AsyncTask and bridges its callback to a Task through a TaskCompletionSource. It then hands the
 * token to AndroidPushSettingsSaver. Up to five attempts are made, two seconds apart. If none
 * succeeds, the same command is pushed to the server queue again and a warning is logged.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Firebase.Iid;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
    public class UpdatePushSettingsCommandHandlerExecutorAndroid : ISynchronizationCommandHandler<UpdatePushSettingsCommand>
    {
        private readonly PushNotificationsSettingsStore pushNotificationsSettingsStore;
        private readonly AndroidPushSettingsSaver androidPushSettingsSaver;
        private readonly AndroidPushState androidPushState;
        private readonly CurrentProfile profile;
        private readonly ILog log;
        private readonly Func<PushPreconfigurator?> pushPreconfiguratorGetter;
        private readonly Lazy<IServer> server;
        private readonly PostPushGCMTokenSaveExecutor postPushGcmTokenSaveExecutor;
        private readonly PushNotificationsServerSettings pushNotificationsServerSettings;
        private readonly IAbonentContext abonentContext;

        /// <summary>
        /// Cached result of pushPreconfiguratorGetter; the getter is called again for as long as it
        /// returns null.
        /// </summary>
        private PushPreconfigurator? pushPreconfigurator;

        public UpdatePushSettingsCommandHandlerExecutorAndroid(
            PushNotificationsSettingsStore pushNotificationsSettingsStore,
            AndroidPushSettingsSaver androidPushSettingsSaver,
            AndroidPushState androidPushState,
            CurrentProfile profile,
            ILog log,
            Func<PushPreconfigurator?> pushPreconfiguratorGetter,
            Lazy<IServer> server,
            PostPushGCMTokenSaveExecutor postPushGCMTokenSaveExecutor,
            PushNotificationsServerSettings pushNotificationsServerSettings,
            IAbonentContext abonentContext)
        {
            this.pushNotificationsSettingsStore = pushNotificationsSettingsStore;
            this.androidPushSettingsSaver = androidPushSettingsSaver;
            this.androidPushState = androidPushState;
            this.profile = profile;
            this.log = log;
            this.pushPreconfiguratorGetter = pushPreconfiguratorGetter;
            this.server = server;
            postPushGcmTokenSaveExecutor = postPushGCMTokenSaveExecutor;
            this.pushNotificationsServerSettings = pushNotificationsServerSettings;
            this.abonentContext = abonentContext;
        }

        /// <summary>
        /// Returns a completed task immediately, so synchronization does not wait for Firebase or
        /// the server. For manager accounts nothing is done.
        /// </summary>
        public Task Execute(UpdatePushSettingsCommand command)
        {
            if (!abonentContext.IsManager())
                SaveInternal().RunInBackground().FireAndForget();
            return Task.FromResult(true);
        }

        /// <summary>
        /// AfterSave runs only when Save returns normally, which includes the path where all five
        /// attempts failed. An exception from Save skips it.
        /// </summary>
        private async Task SaveInternal()
        {
            await Save();
            postPushGcmTokenSaveExecutor.AfterSave();
        }

        private async Task Save()
        {
            if (pushPreconfigurator == null)
                pushPreconfigurator = pushPreconfiguratorGetter.Invoke();
            // Device info is marked as saved before any attempt runs.
            pushPreconfigurator?.SetDeviceInfoSavedToServer();
            // Worst case is five token fetches and server calls with 5 × 2 s = 10 s of delays. The
            // last pause comes just before the command is re-queued.
            for (int i = 0; i < 5; i++)
            {
                if (!profile.Is<ProductionProfile>())
                    StandardNotificationBuilder.Notification(new StandardNotificationBuilder.Data()
                    {
                        Context = ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity),
                        Title = "Обновляем настройки пушей [debug]",
                        Progress = true,
                        Sound = false,
                        Id = StandardNotificationBuilder.GuidOfDebugPushNotification,
                    });
                var currentSettings = pushNotificationsSettingsStore.GetOrCreate();
                // A fresh source is used for each attempt, and TrySetResult tolerates a second
                // completion.
                TaskCompletionSource<string> taskCompletionSource = new TaskCompletionSource<string>();
                new FirebaseAsyncTask(androidPushState, taskResult =>
                {
                    taskCompletionSource.TrySetResult(taskResult);
                }, log, pushNotificationsServerSettings).Execute();
                // This always resolves, because DoInBackground invokes onComplete on every path,
                // passing null when Firebase fails.
                var result = await taskCompletionSource.Task;
                // An unfilled token makes CompareAndSave return false, which counts as a failed
                // attempt.
                var savedResult = await androidPushSettingsSaver.CompareAndSave(currentSettings, result);
                if (savedResult)
                    return;
                await Task.Delay(2000);
            }
            server.Value.Push(new UpdatePushSettingsCommand());
            log.Warning("Failed to update ANDROID push settings 5 times");
        }

        /// <summary>
        /// Fetches the token off the main thread with AsyncTask, because
        /// FirebaseInstanceId.GetToken blocks. The result goes out through onComplete, and
        /// DoInBackground itself returns null.
        /// </summary>
        private class FirebaseAsyncTask : AsyncTask
        {
            private readonly AndroidPushState androidPushState;
            private readonly Action<string?> onComplete;
            private readonly ILog log;
            private readonly PushNotificationsServerSettings pushNotificationsServerSettings;

            public FirebaseAsyncTask(AndroidPushState androidPushState,
                Action<string?> onComplete,
                ILog log,
                PushNotificationsServerSettings pushNotificationsServerSettings)
            {
                this.androidPushState = androidPushState;
                this.onComplete = onComplete;
                this.log = log;
                this.pushNotificationsServerSettings = pushNotificationsServerSettings;
            }

            protected override Java.Lang.Object? DoInBackground(params Java.Lang.Object[]? @params)
            {
                string? token;
                FirebaseInstanceId instanceID;
                try
                {
                    instanceID = FirebaseInstanceId.Instance;
                }
                catch (Exception exception)
                {
                    log.Warning($"FirebaseAsyncTask -> InstanceID.GetInstance -> instanceID.GetToken {pushNotificationsServerSettings.GsmSenderId}", exception);
                    onComplete.Invoke(null);
                    return null;
                }
                // When the state asks for it, the instance id is deleted and Instance is read
                // again so that a new token is issued. A failure here is logged and the current
                // instance is used.
                if (androidPushState.NeedDelete())
                {
                    try
                    {
                        instanceID.DeleteInstanceId();
                        instanceID = FirebaseInstanceId.Instance;
                    }
                    catch (Exception exception)
                    {
                        log.Warning("GcmAsyncTask -> DoInBackground", exception);
                    }
                }
                try
                {
                    // Requests a token for the configured sender id with scope FCM. Any exception
                    // yields a null token.
                    token = instanceID.GetToken(pushNotificationsServerSettings.GsmSenderId, "FCM");
                }
                catch (Exception exception)
                {
                    token = null;
                    log.Warning($"FirebaseAsyncTask -> instanceID.GetToken {pushNotificationsServerSettings.GsmSenderId}", exception);
                }
                onComplete.Invoke(token);
                return null;
            }
        }
    }
}
