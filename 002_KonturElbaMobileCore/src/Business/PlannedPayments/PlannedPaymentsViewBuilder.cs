/*
 * Builds the rows of the planned payments list from local storage: payments of the filter's
 * status, ordered by date, with a date header row before each new day and pay button rows. When no
 * contractor or period filter is set, a pay button is placed at the boundary between payments due
 * by today and future ones, summing only the due ones. With a filter, one button at the end sums
 * every shown payment. All rows come in the first page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
	public class PlannedPaymentsViewBuilder : IListSourceProvider<PlannedPaymentViewData>
	{
		private readonly IOrganizationScope organizationScope;
		private readonly PaymentReferencesProvider paymentReferencesProvider;
		private readonly PlannedPaymentHelper plannedPaymentHelper;
		public PlannedPaymentsFilterData FilterData { get; set; }

		public PlannedPaymentsViewBuilder(IOrganizationScope organizationScope, PaymentReferencesProvider paymentReferencesProvider, PlannedPaymentHelper plannedPaymentHelper)
		{
			this.organizationScope = organizationScope;
			this.paymentReferencesProvider = paymentReferencesProvider;
			this.plannedPaymentHelper = plannedPaymentHelper;
			// The list starts on unpaid payments with no contractor or period.
			FilterData = PlannedPaymentsFilterData.CreateEmpty(MobilePlannedPaymentStatus.NotPaid);
		}

		public IEnumerable<PlannedPaymentViewData> GetItems(int skip, int take)
		{
			return GetItems(skip, take, true);
		}

		private IEnumerable<PlannedPaymentViewData> GetItems(int skip, int take, bool useFilter)
		{
			// Every row is returned for skip 0, so any later page is empty and take is not used.
			if (skip > 0)
			{
				return new PlannedPaymentViewData[0];
			}

			var query = organizationScope.Select<PlannedPayment>()
				.Where(x => x.Status == FilterData.Status)
				.OrderBy(x => x.Date);

			if (useFilter)
			{
				if (FilterData.Contractor != null)
				{
					query = query.Where(x => x.ContractorId == FilterData.Contractor.Id);
				}

				if (FilterData.Period != null)
				{
					query = query.Where(x => x.Date >= FilterData.Period.StartDate && x.Date <= FilterData.Period.EndDate);
				}
			}

			// Taken from FilterData whether or not the filters were applied to the query, so the
			// row layout follows the filter even for text search.
			var useFilterBySomething = FilterData.Contractor != null || FilterData.Period != null;
			var plannedPayments = query.ToArray();
			var result = BuildViews(plannedPayments, FilterData.Status, useFilterBySomething).ToList();
			if (result.Any())
			{
				// Only reached without a filter in practice, since with a filter BuildViews
				// already ends in a button. For example, three unpaid payments all dated before
				// today make no boundary button, so one is added after the last row summing all
				// three; if all are in the future, none is added.
				if (result.All(x => x.Mode != PlannedPaymentViewData.ViewMode.PaymentButton) &&
				    FilterData.Status == MobilePlannedPaymentStatus.NotPaid)
				{
					if (HaveAnyPlannedPaymentNotForFuture(plannedPayments, useFilterBySomething))
					{
						result.Add(CreateButtonForList(plannedPayments, FilterData.Status, plannedPayments.Last(), useFilterBySomething));
					}
				}
			}

			return result;
		}

		private IEnumerable<PlannedPaymentViewData> BuildViews(PlannedPayment[] plannedPayments, MobilePlannedPaymentStatus filterDataStatus, bool filterUsed)
		{
			var contractors = plannedPaymentHelper.GetContractors(plannedPayments);
			PlannedPayment previousPlannedPayment = null;
			foreach (var plannedPayment in plannedPayments)
			{
				// Without a filter, a button goes just before the first payment whose due-by-today
				// state differs from the previous one, dated with that payment.
				if (!filterUsed && previousPlannedPayment != null && IsActualPayment(previousPlannedPayment.Date) != IsActualPayment(plannedPayment.Date))
				{
					yield return CreateButtonForList(plannedPayments, filterDataStatus, plannedPayment, false);
				}

				// A header is yielded for the first payment and when both dates are set and fall
				// on different days; if either date is null, no header is added.
				if (previousPlannedPayment == null || previousPlannedPayment.Date.HasValue && plannedPayment.Date.HasValue && previousPlannedPayment.Date.Value.Date != plannedPayment.Date.Value.Date)
				{
					yield return new PlannedPaymentViewData
					{
						Date = GetDate(plannedPayment.Date),
						Mode = PlannedPaymentViewData.ViewMode.Date,
						ActualPayment = IsActualPayment(plannedPayment.Date),
						ShowHeader = ShowHeader(filterDataStatus, filterUsed),
					};
				}
				
				previousPlannedPayment = plannedPayment;
				yield return new PlannedPaymentViewData
				{
					Sum = plannedPayment.Sum,
					Date = GetDate(plannedPayment.Date),
					ContractorName = PlannedPaymentHelper.GetContractorName(plannedPayment, contractors),
					PlannedPayment = plannedPayment,
					Description = PlannedPaymentHelper.GetDescription(plannedPayment),
					OperationType = paymentReferencesProvider.GetOperationTypeByPlannedPayment(plannedPayment)?.Caption ?? "",
					ActualPayment = IsActualPayment(plannedPayment.Date),
					Mode = PlannedPaymentViewData.ViewMode.Payment,
					ShowHeader = ShowHeader(filterDataStatus, filterUsed)
				};
			}

			// With a filter and unpaid status, a single button follows the last payment.
			if (filterUsed && plannedPayments.Any() && filterDataStatus == MobilePlannedPaymentStatus.NotPaid)
			{
				yield return CreateButtonForList(plannedPayments, filterDataStatus, plannedPayments.Last(), true);
			}
		}

		private bool HaveAnyPlannedPaymentNotForFuture(PlannedPayment[] plannedPayments, bool filterUsed)
		{
			// With a filter, any payment at all counts; without one, only payments due by today.
			return (filterUsed ? plannedPayments : plannedPayments.Where(x => IsActualPayment(x.Date)).ToArray()).Any();
		}

		private PlannedPaymentViewData CreateButtonForList(PlannedPayment[] plannedPayments, MobilePlannedPaymentStatus filterDataStatus, PlannedPayment plannedPayment, bool filterUsed)
		{
			// Without a filter the button total leaves out future payments.
			var plannedPaymentsForSumming = filterUsed ? plannedPayments : plannedPayments.Where(x => IsActualPayment(x.Date)).ToArray();
			return new PlannedPaymentViewData
			{
				Date = GetDate(plannedPayment.Date),
				Mode = PlannedPaymentViewData.ViewMode.PaymentButton, // Для вывода кнопки Оплатить
				ActualPayment = true,
				ShowHeader = ShowHeader(filterDataStatus, filterUsed),
				PayButtonText = GetPayButtonText(plannedPaymentsForSumming),
				PayButtonTextShort = GetPayButtonTextShort(plannedPaymentsForSumming),
			};
		}

		public static string GetPayButtonTextShort(PlannedPayment[] plannedPayments)
		{
			var sum = plannedPayments.Sum(x => x.Sum);
			return "Оплатить " + MoneyHelpers.FormatMoneyWithCoopeksIfHaveAndSpaces(sum, true) + " ₽";
		}

		public static string GetPayButtonText(PlannedPayment[] plannedPayments)
		{
			var count = plannedPayments.Length;
			var sum = plannedPayments.Sum(x => x.Sum);
			// Zero or one payment uses the single form; for example 3 payments give the count 3
			// with the plural form chosen by StringHelpers.Plural.
			if (count <= 1)
			{
				return "Оплатить платёжку на " + MoneyHelpers.FormatMoneyWithCoopeksIfHaveAndSpaces(sum, true) + " ₽";
			}
			return string.Format("Оплатить {0} {1} на {2} {3}", count, StringHelpers.Plural(count, "платёжку", "платёжки", "платёжек"), MoneyHelpers.FormatMoneyWithCoopeksIfHaveAndSpaces(sum, true), "₽");
		}

		private bool ShowHeader(MobilePlannedPaymentStatus filterDataStatus, bool filterUsed)
		{
			// Headers are shown only for the unfiltered unpaid list.
			return filterDataStatus == MobilePlannedPaymentStatus.NotPaid && !filterUsed;
		}

		private string GetDate(DateTime? date)
		{
			var now = DateTimeHelpers.Now.Year;
			if (date != null)
			{
				if (date.Value.Year != now)
				{
					// The year is added only when it differs from the current year; the month name
					// is looked up with Month - 1 because months run from 1.
					return string.Format("Оплатить {0} {1} {2} г.", date.Value.Day, DateTimeHelpers.MonthNameGenetive[date.Value.Month - 1], date.Value.Year);
				}
				return string.Format("Оплатить {0} {1}", date.Value.Day, DateTimeHelpers.MonthNameGenetive[date.Value.Month - 1]);
			}
			// A null date gives an empty label.
			return "";
		}

		private bool IsActualPayment(DateTime? date)
		{
			// Compares with midnight today, so a null date or one later than midnight today counts
			// as future.
			return date.HasValue && date.Value <= DateTime.Today;
		}

		public IEnumerable<PlannedPaymentViewData> GetFilteredByTextItems(int skip, int take, string searchText)
		{
			// Runs with useFilter false, so contractor and period are not applied to the query.
			return GetItems(skip, take, false);
		}
	}
}
