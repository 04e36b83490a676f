/*
 * A RecyclerView preset with a vertical LinearLayoutManager that reads its day text size from the
 * CalendarView styled attributes and can scroll its CalendarAdapter to a given month. Each
 * constructor runs the same init, so the layout manager and DayTextSize are set however the view
 * is created.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Support.V7.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI.CalendarPeriod
{
    public class CalendarView : RecyclerView
    {
        /// <summary>
        /// Read from the dayTextSize attribute during construction, 12 when the attribute is
        /// absent.
        /// </summary>
        public int DayTextSize;

        public CalendarView(Context context) : base(context)
        {
            init(context, null);
        }

        public CalendarView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context, attrs);
        }

        public CalendarView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            init(context, attrs);
        }

        private void init(Context context, IAttributeSet attrs)
        {
            SetLayoutManager(new LinearLayoutManager(context));

            TypedArray arr = null;
            try
            {
                arr = context.ObtainStyledAttributes(attrs, Resource.Styleable.CalendarView);
	            DayTextSize = arr.GetInteger(Resource.Styleable.CalendarView_dayTextSize, 12);
            }
            finally
            {
                // Recycling in finally returns the TypedArray even when reading fails; the null
                // check covers ObtainStyledAttributes throwing before arr is set.
                if (arr != null)
                    arr.Recycle();
            }
        }

        public void NotifyScrollToMonthIfNeeded(DateTime? date)
        {
            var layoutManager = GetLayoutManager() as LinearLayoutManager;
            var calendarAdapter = GetAdapter() as CalendarAdapter;
            if (calendarAdapter != null)
            {
                // A null date means the current month; a month the adapter lacks gives position
                // -1.
                var position = calendarAdapter.GetAdapterPosition(date ?? DateTime.Now);
                // The -150 pixel offset puts the target month's top edge 150 px above the list's
                // top edge.
                layoutManager?.ScrollToPositionWithOffset(position, -150);
            }
        }
    }
}
