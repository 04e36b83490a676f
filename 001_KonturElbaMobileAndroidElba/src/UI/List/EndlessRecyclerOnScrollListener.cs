/*
 * Scroll listener for endless lists. On each scroll it reports changes of the first visible
 * position and, when the user nears the end of the loaded items, runs the supplied async load on a
 * new thread. The loading flag keeps a second load from starting until the current one finishes or
 * fails.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Support.V7.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public class EndlessRecyclerOnScrollListener : RecyclerView.OnScrollListener
    {
        private readonly Func<Task> OnLoadAction;
        
        public Action<int> FirstCellChangedCallback { get; set; }

        private int lastFirstVisibleItem = -1;

        private bool loading = false;
        private const int visibleThreshold = 50;
        private readonly LinearLayoutManager mLinearLayoutManager;

        public EndlessRecyclerOnScrollListener(LinearLayoutManager linearLayoutManager, Func<Task> onLoadAction) 
        {
            mLinearLayoutManager = linearLayoutManager;
            this.OnLoadAction = onLoadAction;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            var visibleItemCount = recyclerView.ChildCount;
            var totalItemCount = mLinearLayoutManager.ItemCount;
            var firstVisibleItem = mLinearLayoutManager.FindFirstVisibleItemPosition();

            // lastFirstVisibleItem is only updated while a callback is set. The callback is posted
            // to the view, so it runs after the scroll pass.
            if (FirstCellChangedCallback != null && this.lastFirstVisibleItem != firstVisibleItem)
            {
                this.lastFirstVisibleItem = firstVisibleItem;
                recyclerView.Post(() => FirstCellChangedCallback(firstVisibleItem));
            }

            // A load starts once fewer than 50 items lie beyond the first visible one. With 100
            // items and 10 visible, first visible 40 gives 90 >= 90 and returns, while 41 gives 90
            // < 91 and loads.
            if (loading || (totalItemCount - visibleItemCount) >= firstVisibleItem + visibleThreshold)
                return;

            loading = true;
            new Thread(async () =>
            {
                try
                {
                    await OnLoadAction();
                }
                catch (Exception)
                {
                    // A failed load is dropped; the next scroll near the end tries again.
                }
                finally
                {
                    // Runs whether or not the load succeeds, so later loads can start.
                    loading = false;
                }
            }).Start();
        }
    }
}
