/*
 * Period picker screen. OnActivityCreate finds the calendar list, apply button and year label.
 * Bind first builds the calendar adapter from the model's Months, then binds it. The adapter
 * highlights Period, and a tapped date goes to ChangePeriod. The apply button shows PeriodText and
 * calls Save, and scrolling rewrites the year label through a callback.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.CalendarPeriod;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Modals
{
	[InnerPageStyle]
	[Activity(WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class FilterSelectPeriodViewActivity : BaseElbaActivity<FilterSelectPeriodViewModel>
	{
		private Button applyPeriodButton;
		private CalendarView calendarView;
		private CalendarAdapter calendarAdapter;
		private StickyHeaderItemDecorator stickyHeaderItemDecorator;
		private TextView yearView;

		protected override int GetLayoutId()
		{
			return Resource.Layout.ActivityFilterSelectPeriodView;
		}

		protected override void OnActivityCreate()
		{
			calendarView = FindViewById<CalendarView>(Resource.Id.calendar);
			applyPeriodButton = FindViewById<Button>(Resource.Id.apply_period_button);
			yearView = FindViewById<TextView>(Resource.Id.year);
		}

		public override void Bind(ModelBinder binder)
		{
			yearView.Text = Model.YearLabel;
			// Period may be null; in that case the null-conditional passes a null end date to the
			// adapter.
			calendarAdapter = new CalendarAdapter(Model.Months, calendarView.DayTextSize, Model.Period?.EndDate);
			calendarView.SetAdapter(calendarAdapter);
			// The layout manager is cast with as, so the listener receives null if the calendar
			// does not use a LinearLayoutManager.
			calendarView.AddOnScrollListener(new CalendarOnScrollListener(calendarView.GetLayoutManager() as LinearLayoutManager, calendarAdapter, text => { yearView.Text = text; }));
			stickyHeaderItemDecorator = new StickyHeaderItemDecorator(calendarAdapter);
			calendarView.AddItemDecoration(stickyHeaderItemDecorator);

			binder.Bind(() => calendarAdapter.SelectedPeriod, () => Model.Period);
			binder.Bind(() => applyPeriodButton.Text, () => Model.PeriodText);
			// Subscribes to the adapter's ClickOnSelectedDate event, so each date tapped there is
			// passed to ChangePeriod.
			binder.BindAction<System.DateTime>(date => calendarAdapter.ClickOnSelectedDate += date, date => Model.ChangePeriod(date));
			binder.BindAction(applyPeriodButton.OnClick(), () => Model.Save());
		}
	}
}
