/*
 * Builds dashboard rows for documents by reusing the documents list's view holder. GetView
 * inflates the document row layout, lets DocumentViewHolder fill it from DocumentViewData, then
 * adds a click ripple. GetDividerLayoutId returns the same margined divider layout as the
 * contractor list.
 */
using Android.Content;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Screens.Documents;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Dashboard
{
    public class DashboardDocumentsQuasiListAdapter : QuasiListAdapter
    {
        private readonly Context context;
        private readonly LayoutInflater layoutInflater;

        public DashboardDocumentsQuasiListAdapter(Context context, LayoutInflater layoutInflater)
        {
            this.context = context;
            this.layoutInflater = layoutInflater;
        }

        public View GetView(object item)
        {
            var documentViewData = (DocumentViewData)item;
            var layout = layoutInflater.Inflate(Resource.Layout.reworked_document_list_item, null, false);
            // The holder receives the current year, read anew for each row; it exists only to fill
            // this view and is not kept afterwards.
            new Documents.Adapters.DocumentsListAdapter.DocumentViewHolder(layout, DateTimeHelpers.Now.Year).UpdateData(documentViewData);
            UIHelpersAndroid.AddClickRippleAnimation(layout, context);
            return layout;
        }

        public int? GetDividerLayoutId()
        {
            return Resource.Layout.list_divider_margined;
        }
    }
}
