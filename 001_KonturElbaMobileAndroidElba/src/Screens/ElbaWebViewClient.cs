/*
 * A WebView client that reports each page start's URL and the first visible content to optional
 * callbacks. It lets the WebView load http and https links itself and sends every other scheme out
 * as an Android intent. When no installed app can take an intent that names a package, it tries
 * the store's details page for that package.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    public class ElbaWebViewClient : WebViewClient
    {
        private readonly Action onLoaded;
        private readonly Action<string> onUrlChanged;

        public ElbaWebViewClient(Action onLoaded, Action<string> onUrlChanged)
        {
            this.onLoaded = onLoaded;
            this.onUrlChanged = onUrlChanged;
        }

        /// <summary>
        /// Without onUrlChanged, page starts are reported to no one.
        /// </summary>
        public ElbaWebViewClient(Action onLoaded)
        {
            this.onLoaded = onLoaded;
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
            onUrlChanged?.Invoke(url);
        }

        public override void OnPageCommitVisible(WebView view, string url)
        {
            base.OnPageCommitVisible(view, url);
            onLoaded?.Invoke();
        }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            var url = request.Url?.ToString();
            // Returning false lets the WebView load network URLs itself.
            if (URLUtil.IsNetworkUrl(url))
                return false;

            Intent intent;
            if (url.StartsWith("intent://", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    intent = Intent.ParseUri(url, IntentUriType.Scheme);
                }
                catch (Java.Net.URISyntaxException)
                {
                    return true;
                }
                // Clearing the component and selector and requiring the browsable category means a
                // link cannot aim at one particular activity, only at those that accept browsable
                // links.
                intent.AddCategory(Intent.CategoryBrowsable);
                intent.SetComponent(null);
                intent.Selector = null;
            }
            else
            {
                intent = new Intent(Intent.ActionView, request.Url);
            }

            if (!OpenIntent(intent) && intent.Package.IsFilled())
            {
                intent = Intent.ParseUri("market://details?id=" + intent.Package, IntentUriType.Scheme);
                OpenIntent(intent);
            }

            // Returns true even when nothing opened, so the WebView never tries to load the
            // non-network URL.
            return true;
        }

        private bool OpenIntent(Intent intent)
        {
            try
            {
                // Starts the intent only if some activity resolves it; any exception is swallowed
                // and reported as false.
                if (Application.Context.PackageManager.QueryIntentActivities(intent, 0).Count > 0)
                {
                    ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity).StartActivity(intent);
                    return true;
                }
            }
            catch
            {
                // ignored
            }

            return false;
        }
    }
}
