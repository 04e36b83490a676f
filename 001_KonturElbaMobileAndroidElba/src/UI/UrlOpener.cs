/*
 * Opens a URL either inside the app or through an Android view intent, with both overloads
 * following the same path. They stop when there is no connection, with WithinAppUrlOpener showing
 * the error, and try the in-app opener when openInApp is set. Otherwise they build an ACTION_VIEW
 * intent with a normalised scheme and log and drop non-network URLs that no installed activity
 * resolves. Finally they optionally clear the task and start the activity on the UI thread through
 * the context held by ContextKeeper.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Webkit;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class UrlOpener : IUrlOpener
    {
        private readonly UiThreadInvoker uiThreadInvoker;
        private readonly WithinAppUrlOpener withinAppUrlOpener;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly ILog log;

        public UrlOpener(
            UiThreadInvoker uiThreadInvoker, 
            WithinAppUrlOpener withinAppUrlOpener, 
            WaitWindowHelper waitWindowHelper,
            ILog log)
        {
            this.uiThreadInvoker = uiThreadInvoker;
            this.withinAppUrlOpener = withinAppUrlOpener;
            this.waitWindowHelper = waitWindowHelper;
            this.log = log;
        }

        /// <summary>
        /// skipCurrentScreen and removeAuthorizationPage only reach the in-app opener; clearTask
        /// only affects the external intent.
        /// </summary>
        public void OpenUrl(string url, bool clearTask = false, bool openInApp = true, bool skipCurrentScreen = false, bool removeAuthorizationPage = false)
        {
            if (withinAppUrlOpener.ShowErrorIfNotConnected())
                return;

            if (openInApp)
            {
                if (withinAppUrlOpener.TryOpenWithinApp(url, null, skipCurrentScreen, removeAuthorizationPage))
                    return;
            }

            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url).NormalizeScheme());
            var isNetworkUrl = URLUtil.IsNetworkUrl(url);
            // Network URLs go straight to the intent. Any other URL is checked against installed
            // activities with QueryIntentActivities and only logged when nothing can handle it, so
            // StartActivity is not called without a target.
            if (!isNetworkUrl && Application.Context.PackageManager.QueryIntentActivities(intent, 0).Count == 0)
            {
                log.Warning("Trying to open incorrect URL: " + url, null);
                return;
            }
            // NewTask with ClearTask starts the target in a fresh task and finishes the activities
            // of the existing one.
            if (clearTask)
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

            uiThreadInvoker.Invoke
            (
                () =>
                {
                    // The context is looked up when this action runs on the UI thread, not when
                    // the intent was built.
                    ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity).StartActivity(intent);
                }
            );
        }

        /// <summary>
        /// Resolves the URL behind a wait window first; getUrlDelegate is passed on so the in-app
        /// opener can fetch it again. As in the string overload, a non-network URL no activity can
        /// handle is only logged.
        /// </summary>
        public async Task OpenUrl(Func<Task<string>> getUrlDelegate, bool clearTask = false, bool openInApp = true, bool skipCurrentScreen = false, bool removeAuthorizationPage = false)
        {
            if (withinAppUrlOpener.ShowErrorIfNotConnected())
                return;

            // The connection check above runs before this fetch and is not repeated afterwards.
            var url = await waitWindowHelper.Wait(getUrlDelegate, @"Готовим ссылку");

            if (openInApp)
            {
                // Unlike the string overload, the delegate is passed along so the in-app opener
                // can request the URL again.
                if (withinAppUrlOpener.TryOpenWithinApp(url, getUrlDelegate, skipCurrentScreen, removeAuthorizationPage))
                    return;
            }

            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url).NormalizeScheme());
            if (!URLUtil.IsNetworkUrl(url) && Application.Context.PackageManager.QueryIntentActivities(intent, 0).Count == 0)
            {
                log.Warning("Trying to open incorrect URL: " + url, null);
                return;
            }
            if (clearTask)
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

            uiThreadInvoker.Invoke
            (
                () =>
                {
                    ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity).StartActivity(intent);
                }
            );
        }
    }
}
