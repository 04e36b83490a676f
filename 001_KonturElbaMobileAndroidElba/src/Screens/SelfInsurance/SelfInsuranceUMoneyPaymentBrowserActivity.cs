/*
 * Opens a payment page in a WebView by POSTing the model's form data, encoded as UTF-8, to the
 * model's URL. The setup runs only on the first OnResume, guarded by firstLoading, so later
 * resumes keep the loaded page. Bind is empty because no values are bound on this screen.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Webkit;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using System.Text;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.SelfInsurance
{
    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class SelfInsuranceUMoneyPaymentBrowserActivity : BaseElbaActivity<SelfInsuranceUMoneyPaymentBrowserViewModel>
    {
        /// <summary>
        /// True until the first resume. Orientation and screen-size changes are declared as handled
        /// by the activity, so rotating the device keeps this instance and the flag with it.
        /// </summary>
        private bool firstLoading = true;

        private WebView webView;

        protected override int GetLayoutId()
        {
            return Resource.Layout.SelfInsuranceUMoneyPaymentBrowserLayout;
        }

        protected override void OnActivityCreate()
        {
            webView = FindViewById<WebView>(Resource.Id.UMoneyPaymentBrowser);
        }

        public override void Bind(ModelBinder binder)
        {
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (!firstLoading)
                return;

            firstLoading = false;

            // JavaScript is switched on before the page is loaded.
            webView.Settings.JavaScriptEnabled = true;
            // The client is given a callback that sets the screen title to a fixed string.
            webView.SetWebViewClient(new ElbaWebViewClient(() =>
            {
                string title = "Оплата ЮMoney";
                Title = title;
            }));
            // PostUrl sends the bytes as the request body of a POST to Model.Url.
            webView.PostUrl(Model.Url, Encoding.UTF8.GetBytes(Model.GetPostData()));
        }
    }
}
