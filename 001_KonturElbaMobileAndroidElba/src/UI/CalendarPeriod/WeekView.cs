/*
 * A horizontal row of seven DayViews, one per weekday, that binds day i of a week list to cell i
 * and collapses the whole row when the list is empty.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI.CalendarPeriod;

namespace Kontur.Elba.Mobile.AndroidElba.UI.CalendarPeriod
{
    public sealed class WeekView : LinearLayout
    {
        private readonly List<DayView> dayViews = new List<DayView>();

        public WeekView(Context context, int dayTextSize, [NotNull] Action<DateTime> clickOnDay) : base(context)
        {
            // Full width and wrapped height, matching the month root this row is added to.
            LayoutParameters = new LayoutParams(-1, -2);
            Orientation = Orientation.Horizontal;
            SetClipChildren(false);

            for (int i = 0; i < 7; i++)
            {
	            var dayView = new DayView();
                dayViews.Add(dayView);
                AddView(dayView.InflateDayView(this, dayTextSize, clickOnDay));
            }
        }

        public void BindWeekView([CanBeNull]List<CalendarDay> daysOfWeek)
        {
	        // The row is collapsed as a whole rather than hiding its seven cells one by one.
	        Visibility = daysOfWeek.IsEmpty() ? ViewStates.Gone : ViewStates.Visible;
	        for (var i = 0; i < dayViews.Count; i++)
            {
                // Cells past the list's end receive GetSafeOrDefault's value, and DayView hides a
                // cell given null.
                dayViews[i].BindDayView(daysOfWeek.GetSafeOrDefault(i));
            }
        }
    }
}
