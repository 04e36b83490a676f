/*
 * Scroll listener that posts OnAlmostReachedBottom whenever the last fully visible row reaches 80%
 * of the item count.
 */
using System;
using Android.Support.V7.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public class UpdatingOnOnAlmostReachedBottomOnScrollListener : RecyclerView.OnScrollListener
    {
        public Action OnAlmostReachedBottom;
        private readonly LinearLayoutManager mLinearLayoutManager;

        public UpdatingOnOnAlmostReachedBottomOnScrollListener(LinearLayoutManager linearLayoutManager) 
        {
            mLinearLayoutManager = linearLayoutManager;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            if (OnAlmostReachedBottom == null)
                return;
            
            var totalItemCount =  mLinearLayoutManager.ItemCount;
            var lastVisibleItem = mLinearLayoutManager.FindLastCompletelyVisibleItemPosition();

            // With 50 items, last fully visible position 40 gives 40 >= 40 and posts. The check
            // runs on every scroll callback, so the action can be posted many times while the list
            // stays in that zone.
            if (totalItemCount > 0 && lastVisibleItem >= totalItemCount * 0.8)
                recyclerView.Post(OnAlmostReachedBottom);
        }
    }
}
