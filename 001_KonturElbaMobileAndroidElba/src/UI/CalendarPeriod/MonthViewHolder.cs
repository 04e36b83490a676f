/*
 * Builds one month row as a weekday header followed by six WeekViews, and rebinds those weeks for
 * a CalendarMonth. Week i is bound to WeekDays entry i, so rows past the month's last week are
 * left to hide themselves.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI.CalendarPeriod;

namespace Kontur.Elba.Mobile.AndroidElba.UI.CalendarPeriod
{
    public class MonthViewHolder : RecyclerView.ViewHolder
    {
        private readonly List<WeekView> weekViews = new List<WeekView>();

        public MonthViewHolder([NotNull]ViewGroup rootLayout, int dayTextSize, Action<DateTime> clickOnDay) : base(rootLayout)
        {
            // Finds the root by its own id, so rootLayout must carry the id set in
            // CalendarAdapter.OnCreateViewHolder.
            var root = rootLayout.FindViewById<LinearLayout>(rootLayout.Id);
            root.AddView(LayoutInflater.From(rootLayout.Context).Inflate(Resource.Layout.calendar_picker_month_header, rootLayout, false));
            // Six rows cover the most weeks a month can span.
            for (int i = 0; i < 6; i++)
            {
                var week = new WeekView(root.Context, dayTextSize, clickOnDay);
                root.AddView(week);
                weekViews.Add(week);
            }
        }

        public void BindMonth([CanBeNull]CalendarMonth month)
        {
            for (var i = 0; i < weekViews.Count; i++)
            {
                // Indexes past the end of WeekDays go through GetSafeOrDefault; WeekView hides a
                // row whose list IsEmpty reports as empty.
                weekViews[i].BindWeekView(month.WeekDays.GetSafeOrDefault(i));
            }
        }
    }
}
