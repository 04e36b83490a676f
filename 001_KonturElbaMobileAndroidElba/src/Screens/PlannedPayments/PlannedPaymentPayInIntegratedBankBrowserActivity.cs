/*
 * Hosts a WebView that opens the model's Url for paying through an integrated bank. Setup runs
 * once, on the first OnResume: JavaScript is enabled, a client is attached and the page is loaded.
 * The client reports the URL of each page start to Model.UrlChanged through the OnUrlChanged
 * event. It also sets the screen title whenever a page becomes visible.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
  [InnerPageStyle]
  [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
  public class PlannedPaymentPayInIntegratedBankBrowserActivity : BaseElbaActivity<PlannedPaymentPayInIntegratedBankBrowserViewModel>
  {
    private WebView webView;
    /// <summary>
    /// Keeps later resumes from setting up the WebView and loading the page again.
    /// </summary>
    private bool firstLoading = true;
    public event Action<string> OnUrlChanged = _ => {};

    protected override int GetLayoutId() {
      return Resource.Layout.get_sbp_link_payment_activity;
    }

    protected override void OnActivityCreate() {
      webView = FindViewById<WebView>(Resource.Id.webView);
    }

    public override void Bind(Core.ModelBinding.Binding.ModelBinder binder) {
      binder.BindAction(action => { OnUrlChanged += action; }, (string url) => Model.UrlChanged(url));
    }

    protected override void OnResume() {
      base.OnResume();
      if (!firstLoading)
        return;
      firstLoading = false;
      webView.Settings.JavaScriptEnabled = true;
      // The client receives the OnUrlChanged delegate as it is at this moment, so it includes
      // Bind's subscription only if Bind has already run; handlers added later are not seen.
      webView.SetWebViewClient(new ElbaWebViewClient(() => {
        Title = "Оплата";
      }, OnUrlChanged));
      
      webView.LoadUrl(Model.Url);
    }
    
    public class ElbaWebViewClient : WebViewClient {
      private readonly Action onLoaded;
      private readonly Action<string> onUrlChanged;

      public ElbaWebViewClient(Action onLoaded, Action<string> onUrlChanged) {
        this.onLoaded = onLoaded;
        this.onUrlChanged = onUrlChanged;
      }

      /// <summary>
      /// Fires at the start of each page load, before its content arrives, so the model sees each
      /// URL the bank site navigates to.
      /// </summary>
      public override void OnPageStarted(WebView view, string url, Bitmap favicon)
      {
        base.OnPageStarted(view, url, favicon);
        onUrlChanged.Invoke(url);
      }

      public override void OnPageCommitVisible(WebView view, string url) {
        base.OnPageCommitVisible(view, url);
        onLoaded();
      }
    }
  }
}
