/*
 * Carries a reporting task and its self-insurance info between the screens of this flow.
 * Information has a setter so the task screen can swap in refreshed info while keeping the same
 * task.
 */
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
	public class SelfInsuranceViewModelInitInformation : BasePaymentPayViewModelInitInformation
	{
		public ReportingTask Task { get; }
		public MobileSelfInsuranceTaskInfo Information { get; set; }

		public SelfInsuranceViewModelInitInformation(MobileSelfInsuranceTaskInfo information, ReportingTask task)
		{
			Task = task;
			Information = information;
		}
	}
}
