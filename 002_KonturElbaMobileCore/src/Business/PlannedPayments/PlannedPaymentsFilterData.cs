/*
 * Holds the planned payments list filter: contractor, period, status and whether the period was
 * picked by hand. Each change returns a new instance that copies the other fields, so a filter
 * already handed out is not altered by Change calls. Changing contractor or status resets the
 * hand-picked period flag to false.
 */
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
	public class PlannedPaymentsFilterData : ListFilterData<PlannedPaymentsFilterData>
	{
		public MobilePlannedPaymentStatus Status { get; set; }

		/// <summary>
		/// Private, so instances come only from CreateEmpty and the Change methods.
		/// </summary>
		private PlannedPaymentsFilterData(Contractor contractor, MobileNullablePeriod period, MobilePlannedPaymentStatus status, bool isCustomChoosedPeriod = false)
		{
			Contractor = contractor;
			Period = period;
			Status = status;
			IsCustomChoosedPeriod = isCustomChoosedPeriod;
		}

		public static PlannedPaymentsFilterData CreateEmpty(MobilePlannedPaymentStatus status)
		{
			// Starts with no contractor and no period, so HaveData reports false until one of them
			// is set.
			return new PlannedPaymentsFilterData(null, null, status);
		}

		public override PlannedPaymentsFilterData ChangeContractor(Contractor newContractor)
		{
			return new PlannedPaymentsFilterData(newContractor, Period, Status);
		}

		public override PlannedPaymentsFilterData ChangePeriod(MobileNullablePeriod period, bool isCustomChoosedPeriod = false)
		{
			return new PlannedPaymentsFilterData(Contractor, period, Status, isCustomChoosedPeriod);
		}

		public PlannedPaymentsFilterData ChangeStatus(MobilePlannedPaymentStatus status)
		{
			return new PlannedPaymentsFilterData(Contractor, Period, status);
		}
	}

	public static class PlannedPaymentListFilterViewModelInputDataExtensions
	{
		public static bool HaveData(this PlannedPaymentsFilterData data)
		{
			// Status does not count: a filter with only a status is treated as having no data.
			return data != null && (data.Contractor != null || data.Period != null);
		}
	}

}
