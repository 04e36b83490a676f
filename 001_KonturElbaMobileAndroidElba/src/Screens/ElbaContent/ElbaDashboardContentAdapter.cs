/*
 * Dashboard variant of the content list adapter. Each new row inflates the dashboard item layout
 * without attaching it to the parent and wraps it in an ElbaDashboardContentViewHolder, passing
 * along the click listener, image cache and UI thread that the base adapter holds.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    public class ElbaDashboardContentAdapter : ElbaBaseContentAdapter
    {
        public ElbaDashboardContentAdapter(LayoutInflater layoutInflater, IInternetImagesCache internetImagesCache, IUiThread uiThread) : base(layoutInflater, internetImagesCache, uiThread)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ElbaDashboardContentViewHolder(LayoutInflater.Inflate(Resource.Layout.x_content_dashboard_item_en, parent, attachToRoot: false), OnClickListener, InternetImagesCache, UiThread);
        }
    }
}
