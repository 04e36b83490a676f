/*
 * Handles a VIEW intent whose URI uses the konturelbadss scheme by passing the full URI string to
 * DssViewModel.ProcessMyDSSResult, then closes without showing any content of its own.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.Logging;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    [Activity(Theme = "@style/Theme.Splash")]
    [IntentFilter(new[] { "android.intent.action.VIEW" }, DataScheme = "konturelbadss", Categories = new[] { "android.intent.category.DEFAULT" })]
    public class DssCallbackActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                DssViewModel.ProcessMyDSSResult(Intent.Data.ToString());
            }
            catch (Exception)
            {
            }

            // Finish runs whether or not processing threw, for example when the intent carries no
            // data, so the activity always closes right after handling the link.
            Finish();
        }
    }
}
