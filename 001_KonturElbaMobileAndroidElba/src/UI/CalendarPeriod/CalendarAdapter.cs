/*
 * Supplies a RecyclerView with one row per CalendarMonth, each row a MonthViewHolder holding six
 * WeekViews, and gives every month a sticky header through IStickyHeaderAdapter. When it is
 * attached to a CalendarView that already uses it, it asks that view to scroll to the month of
 * lastDate, or of today. A day tap in any row goes through ClickOnSelectedDate and is followed by
 * a full NotifyDataSetChanged, so every visible month rebinds with the new selection. GetItem and
 * GetAdapterPosition let the scroll listener and CalendarView map between list positions and
 * months.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI.CalendarPeriod;

namespace Kontur.Elba.Mobile.AndroidElba.UI.CalendarPeriod
{
    public class CalendarAdapter : RecyclerView.Adapter, IStickyHeaderAdapter
    {
        /// <summary>
        /// Readonly and created with the adapter, so callers change the period's contents rather
        /// than replace the object.
        /// </summary>
        [NotNull]
        public readonly MobileNullablePeriod SelectedPeriod = new MobileNullablePeriod();
        [NotNull]
        private readonly List<CalendarMonth> months;
        [CanBeNull]
        public Action<DateTime> ClickOnSelectedDate;
        private readonly int dayTextSize;
        /// <summary>
        /// Month to scroll to once the adapter is attached; null makes CalendarView use the current
        /// date instead.
        /// </summary>
        private readonly DateTime? lastDate;

        public CalendarAdapter([NotNull]List<CalendarMonth> months, int dayTextSize, DateTime? lastDate)
        {
            this.months = months;
            this.dayTextSize = dayTextSize;
            this.lastDate = lastDate;
        }

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);

            // The GetAdapter() == this check skips the scroll when the recycler already holds
            // another adapter, and only a CalendarView is asked to scroll.
            if (recyclerView is CalendarView calView && calView.GetAdapter() == this)
                calView.NotifyScrollToMonthIfNeeded(lastDate);
        }

        public int GetAdapterPosition(DateTime date)
        {
            // For 15 March 2024 this returns the index of the month with Year 2024 and Month 3.
            // When no month matches, FirstOrDefault gives null and IndexOf then returns -1.
            return this.months.IndexOf(this.months.FirstOrDefault(x => x.Year == date.Year && x.Month == date.Month));
        }

        public CalendarMonth GetItem(int position)
        {
            return months[position];
        }

        /// <summary>
        /// A holder of any other type is skipped by the null-conditional call.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as MonthViewHolder)?.BindMonth(GetItem(position));
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each row root gets a generated id because MonthViewHolder finds the root by
            // rootLayout.Id; -1 and -2 are MATCH_PARENT width and WRAP_CONTENT height.
            LinearLayout root = new LinearLayout(parent.Context)
            {
                Id = View.GenerateViewId(),
                Orientation = Orientation.Vertical,
                LayoutParameters = new ViewGroup.MarginLayoutParams(-1, -2)
            };
            // Lets the week rows draw outside this layout's bounds.
            root.SetClipChildren(false);
            return new MonthViewHolder(root, dayTextSize, day =>
            {
                ClickOnSelectedDate?.Invoke(day);
                // The callback runs before the refresh, so whatever selection it updates is
                // already in place when every row rebinds.
                NotifyDataSetChanged();
            });
        }

        public override int ItemCount => months.Count;

        public RecyclerView.ViewHolder OnCreateHeaderViewHolder(ViewGroup parent)
        {
            return new MonthHeaderViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.calendar_picker_cell_header, parent, false), Resource.Id.date_picker_widget_month_name, Resource.Id.date_picker_widget_year);
        }

        public void OnBindHeaderViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var month = months[position];
            ((MonthHeaderViewHolder)viewHolder).UpdateData(month);
        }

        public string GetHeaderId(int position)
        {
            // Name and year together keep, say, January 2023 and January 2024 as separate headers.
            return String.Format("{0} {1}", months[position].Name, months[position].Year);
        }

        public bool ItemHasHeader(int position)
        {
            // Every month position has its own header.
            return true;
        }

        private class MonthHeaderViewHolder : RecyclerView.ViewHolder
        {
            [NotNull]
            private readonly TextView monthName;
            [NotNull]
            private readonly TextView year;

            public MonthHeaderViewHolder(View view, int monthTextViewRes, int yearTextViewRes)
                : base(view)
            {
                monthName = view.FindViewById<TextView>(monthTextViewRes);
                year = view.FindViewById<TextView>(yearTextViewRes);
            }

            public void UpdateData([NotNull] CalendarMonth month)
            {
                // Falls back to empty text when Capitalize yields null.
                monthName.Text = month.Name.Capitalize() ?? "";
                // Only January shows the year label; every other month hides it.
                if (CalendarHelper.IsJanuary(month))
                {
                    year.Text = $"{month.Year}";
                }
                else
                    year.Visibility = ViewStates.Gone;
            }
        }
    }
}
