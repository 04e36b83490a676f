/*
 * Runs a callback after vertical scrolling. Events with a dy of 0 are ignored, and the callback is
 * posted to the RecyclerView's queue instead of running inside the scroll callback.
 */
using System;
using Android.Support.V7.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class OnScrollListenerAction : RecyclerView.OnScrollListener
    {
        private readonly Action onScroll;

        public OnScrollListenerAction(Action onScroll)
        {
            this.onScroll = onScroll;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            if (dy != 0 && onScroll != null)
            {
                recyclerView.Post(onScroll);
            }
        }
    }
}
