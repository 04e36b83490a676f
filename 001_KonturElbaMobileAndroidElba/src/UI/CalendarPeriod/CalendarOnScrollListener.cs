/*
 * Watches scrolling of the calendar list and, whenever the first visible month is a January or
 * December, reports that month's year as a string through an optional callback. The callback fires
 * again on every scroll event that leaves such a month first, so it may receive the same year many
 * times in a row.
 */
using System;
using Android.Support.V7.Widget;
using JetBrains.Annotations;
using Kontur.Elba.Mobile.Core.UI.CalendarPeriod;

namespace Kontur.Elba.Mobile.AndroidElba.UI.CalendarPeriod
{
    public class CalendarOnScrollListener : RecyclerView.OnScrollListener
    {

        [NotNull]
        private readonly LinearLayoutManager layoutManager;
        [NotNull]
        private readonly CalendarAdapter adapter;
        [CanBeNull]
        private readonly Action<string> action;

        public CalendarOnScrollListener([NotNull] LinearLayoutManager layoutManager, CalendarAdapter adapter, [CanBeNull] Action<string> action)
        {
            this.layoutManager = layoutManager;
            this.adapter = adapter;
            this.action = action;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            var position = layoutManager.FindFirstVisibleItemPosition();
            // -1 means no item is visible, for example in an empty list, so there is no month to
            // look up.
            if (position == -1)
            {
                return;
            }
            var month = adapter.GetItem(position);
	        if (action != null)
	        {
		        if (CalendarHelper.IsJanuary(month) || CalendarHelper.IsDecember(month))
		        {
			        // Posting defers the callback until the current scroll pass is done instead of
			        // running it inside OnScrolled.
			        recyclerView.Post(() =>
			        {
				        action.Invoke(month.Year.ToString());
			        });
		        }
	        }
        }
    }
}
