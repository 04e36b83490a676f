/*
 * Shows the view model's page in an in-app WebView with JavaScript and pinch zoom, and offers a
 * menu item that hands the page to the model to open elsewhere. OnActivityCreate finds and
 * configures the views, and Bind depends on them being found. Bind plugs in an ElbaWebViewClient
 * that hides the progress bar once content becomes visible and writes every newly started URL back
 * to Model.CurrentUrl, so the model always holds the page being shown.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    [NavigationBarWhite]
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class BrowserActivity : BaseElbaActivity<BrowserViewModel>
    {
        /// <summary>
        /// Filled by Bind with Model.OpenUrlInBrowserAsync and invoked from the options menu.
        /// </summary>
        public Action OpenInBrowser;

        private WebView webView;
        private ProgressBar progressBar;

        protected override bool ShowTopToolbarDivider => false;

        public override void Bind(ModelBinder binder)
        {
            binder.BindAction(action => OpenInBrowser += action, Model.OpenUrlInBrowserAsync);

            // The starting URL is captured once, before loading, so later navigations can be
            // compared against it.
            var authorizationUrl = Model.CurrentUrl;
            var webClient = new ElbaWebViewClient(
                onLoaded: () => progressBar.Visibility = ViewStates.Gone,
                onUrlChanged: url =>
                {
                    Model.CurrentUrl = url;
                    // Once navigation leaves the starting page and the model asks for it, history
                    // is cleared so Back cannot return to that page.
                    if (Model.RemoveAuthorizationPage && url != authorizationUrl)
                        webView.ClearHistory();
                });
            webView.SetWebViewClient(webClient);
            
            webView.LoadUrl(Model.CurrentUrl);
        }

        protected override void OnActivityCreate()
        {
            progressBar = FindViewById<ProgressBar>(Resource.Id.webview_progressbar);
            webView = FindViewById<WebView>(Resource.Id.webview_browser);

            webView.Settings.JavaScriptEnabled = true;

            webView.Settings.SetSupportZoom(true);
            webView.Settings.BuiltInZoomControls = true;
            // Pinch zoom stays on while the on-screen zoom buttons are hidden.
            webView.Settings.DisplayZoomControls = false;

            webView.Settings.LoadWithOverviewMode = true;
            webView.Settings.UseWideViewPort = true;
        }

        protected override int GetLayoutId() => Resource.Layout.activity_browser;

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_browser, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.view_in_browser)
            {
                // Stays null and does nothing until Bind has attached the model's action.
                OpenInBrowser?.Invoke();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
