/*
 * Builds one task row for a dashboard quasi-list. Each item is cast to ReportingTaskListView, a
 * TaskListItem layout is inflated and filled by the tasks screen's view holder, which also gets
 * the szvmClick callback, and rows are separated by the list_divider layout.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using System;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Dashboard
{
    public class DashboardTasksQuasiListAdapter : QuasiListAdapter
    {
        private readonly Context context;
        private readonly LayoutInflater layoutInflater;
        private readonly Action<ReportingTaskListView> szvmClick;

        public DashboardTasksQuasiListAdapter(Context context, LayoutInflater layoutInflater, Action<ReportingTaskListView> szvmClick)
        {
            this.context = context;
            this.layoutInflater = layoutInflater;
            this.szvmClick = szvmClick;
        }
        
        public View GetView(object item)
        {
            // The item must be a ReportingTaskListView; any other type makes this cast throw
            // InvalidCastException.
            var task = (ReportingTaskListView)item;

            var view = layoutInflater.Inflate(Resource.Layout.TaskListItem, null, false);
            // Reuses the holder from TaskListAdapter, so a dashboard row is filled by the same
            // code as the full task list, with szvmClick passed through.
            var viewHolder = new Screens.Tasks.TaskListAdapter.ViewHolder(view, szvmClick);

            viewHolder.UpdateData(task, 0);
            view.AddClickRippleAnimation(context);

            return view;
        }

        public int? GetDividerLayoutId()
        {
            return Resource.Layout.list_divider;
        }
    }
}
