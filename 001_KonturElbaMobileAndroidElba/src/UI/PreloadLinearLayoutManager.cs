/*
 * Linear layout manager that asks RecyclerView to lay out 200 extra pixels beyond the visible
 * area, so nearby off-screen items are prepared ahead of time.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Kontur.Elba.Mobile.Core.Logging;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class PreloadLinearLayoutManager : BaseLinearLayoutManager
    {
        public PreloadLinearLayoutManager(Context context, ILog log = null) : base(context, false, log)
        {
        }

        protected override int GetExtraLayoutSpace(RecyclerView.State state)
        {
            return 200;
        }
    }
}
