/*
 * Manages one day cell of the calendar grid: InflateDayView creates the cell view and its click
 * handler, and BindDayView refreshes it for a CalendarDay or hides it. The click handler reads
 * bindDay and disabled at tap time, so a tap reports the day most recently bound. Taps on disabled
 * cells, blank cells and days outside the displayed month do nothing because bindDay stays null
 * for them. InflateDayView must run before BindDayView, which uses dateView and textView.
 */
using System;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Kontur.Elba.Mobile.Core.UI.CalendarPeriod;

namespace Kontur.Elba.Mobile.AndroidElba.UI.CalendarPeriod
{
    public class DayView
    {
        private View dateView;
        private TextView textView;
        [CanBeNull]
        private DateTime? bindDay;
        /// <summary>
        /// Reset does not clear this; it is only rewritten when a day of the displayed month is
        /// bound.
        /// </summary>
        private bool disabled;

        public View InflateDayView([NotNull]LinearLayout parent, int dayTextSize, [NotNull]Action<DateTime> clickOnDay)
        {
            dateView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.calendar_picker_cell, parent, false);
            dateView.SetOnClickListener(new OnClickListener(_ =>
            {
                if (disabled)
                    return;
                if (bindDay == null)
                    return;
                clickOnDay.Invoke(bindDay.Value);
            }));
            textView = dateView.FindViewById<TextView>(Resource.Id.day);
            textView.TextSize = dayTextSize;
            return dateView;
        }

        public void BindDayView([CanBeNull]CalendarDay currentDay)
        {
            // Cells with no day are collapsed with Gone, and visibility is written only when it
            // actually changes.
            if (currentDay != null)
            {
                if (dateView.Visibility != ViewStates.Visible)
                    dateView.Visibility = ViewStates.Visible;
                // Reset clears backgrounds, text and bindDay left from the previous day, since the
                // same view is reused across bindings.
                Reset();
                Bind(currentDay);
            }
            else if (dateView.Visibility != ViewStates.Gone)
                dateView.Visibility = ViewStates.Gone;
        }

        private void Bind(CalendarDay day)
        {
            // Days from other months get no text and no date, so their cells stay blank and ignore
            // taps.
            if (CalendarHelper.IsThisMonth(day))
            {
                disabled = day.Disabled;
                bindDay = day.Date;
                textView.Text = day.Day.ToString();
                textView.SetTextColor(disabled ? Android.Graphics.Color.Gray : Android.Graphics.Color.Black);
                textView.Enabled = !disabled;
                // The today highlight is set first, so Start, Middle and End replace it with
                // green_side, while NextTo keeps it because it only sets the cell background.
                if (day.Date == DateTime.Today)
                {
                    textView.SetBackgroundResource(Resource.Drawable.today_highlight);
                }

                // Outside leaves the plain look; Start, Middle and End show white text on
                // green_side, with gray_center behind Middle and green_green behind End; NextTo
                // shows black text on a gray_side cell background.
                switch (day.Position)
                {
                case DayPosition.Outside:
                    break;
                case DayPosition.Start:
                    textView.SetTextColor(Android.Graphics.Color.White);
                    textView.SetBackgroundResource(Resource.Drawable.green_side);
                    break;
                case DayPosition.Middle:
                    textView.SetTextColor(Android.Graphics.Color.White);
                    textView.SetBackgroundResource(Resource.Drawable.green_side);
                    dateView.SetBackgroundResource(Resource.Drawable.gray_center);
                    break;
                case DayPosition.NextTo:
                    textView.SetTextColor(Android.Graphics.Color.Black);
                    dateView.SetBackgroundResource(Resource.Drawable.gray_side);
                    break;
                case DayPosition.End:
                    textView.SetTextColor(Android.Graphics.Color.White);
                    textView.SetBackgroundResource(Resource.Drawable.green_side);
                    dateView.SetBackgroundResource(Resource.Drawable.green_green);
                    break;
                }
            }
            else if (day.Position == DayPosition.Outside)
            {
                dateView.SetBackgroundResource(Resource.Drawable.gray_side);
            }
        }

        private void Reset()
        {
            textView.Background = null;
            textView.Text = null;
            dateView.Background = null;
            bindDay = null;
        }
    }
}
