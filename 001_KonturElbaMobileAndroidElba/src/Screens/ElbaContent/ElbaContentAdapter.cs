/*
 * Concrete adapter that inflates each content card, sizes it relative to the screen, and creates
 * ElbaContentViewHolder instances that share the base adapter's listener, image cache and UI
 * thread.
 */
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    public class ElbaContentAdapter : ElbaBaseContentAdapter
    {
        public ElbaContentAdapter(LayoutInflater layoutInflater, IInternetImagesCache internetImagesCache, IUiThread uiThread) :
            base(layoutInflater, internetImagesCache, uiThread)
        {
        }
        
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            DisplayMetrics displayMetrics = parent.Resources.DisplayMetrics;
            // Card width is the screen width in dp minus 64 dp. For example, 1080 px at density
            // 2.75 is 392.7, truncated to 392 dp; minus 64 gives 328 dp, which is then converted
            // back to pixels.
            var widthDp = (int)(displayMetrics.WidthPixels / displayMetrics.Density) - 64;
            
            var view = LayoutInflater.Inflate(Resource.Layout.i_elba_content, parent, false);
            view.LayoutParameters.Width = UIHelpersAndroid.ConvertDpToPixels(widthDp, parent.Context);
            return new ElbaContentViewHolder(view, OnClickListener, InternetImagesCache, UiThread);
        }
    }
}
