/*
 * Scroll listener that posts the given action to the RecyclerView on every scroll state change, so
 * it runs after the current callback rather than inside it. A null action is skipped.
 */
using System;
using Android.Support.V7.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public class SimpleOnScrollListener : RecyclerView.OnScrollListener
    {
        private readonly Action action;

        public SimpleOnScrollListener(Action action) 
        {
            this.action = action;
        }

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);
            if (action != null)
                recyclerView.Post(action);
        }
    }
}
