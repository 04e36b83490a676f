/*
 * Detail screen for a news item whose body is an HTML page. It adds a WebView with JavaScript
 * turned on, plus a progress bar, to the title and buttons that the base activity binds.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    [NavigationBarWhite]
	[Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class WhatsNewDetailTextActivity : WhatsNewDetailBaseActivity<WhatsNewDetailTextViewModel>
    {
		private WebView webView;
		private ProgressBar progressBar;

		protected override void OnActivityCreate()
		{
			base.OnActivityCreate();
			progressBar = FindViewById<ProgressBar>(Resource.Id.ProgressBar);
			webView = FindViewById<WebView>(Resource.Id.WebView);
			webView.Settings.JavaScriptEnabled = true;
		}
	
		/// <summary>
		/// Binding Model.HtmlFile to this property loads it into the WebView, and reading it gives
		/// back the URL the WebView reports, which may differ from the last value set.
		/// </summary>
		public string Url
		{
			get { return webView.Url; }
			set { webView.LoadUrl(value); }
		}

		public override void Bind(ModelBinder binder)
		{
			base.Bind(binder);

			binder.Bind(() => Url, () => Model.HtmlFile);
			// The client gets a callback that hides the progress bar.
			webView.SetWebViewClient(new ElbaWebViewClient(() => progressBar.Visibility = ViewStates.Gone));
		}

		protected override int GetLayoutId()
		{
			return Resource.Layout.activity_whats_new_text;
		}
    }
}
