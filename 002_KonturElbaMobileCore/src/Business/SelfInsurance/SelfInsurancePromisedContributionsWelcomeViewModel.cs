/*
 * Welcome screen for a task passed to Init, offering two paths. DidNotPay saves an empty
 * contribution list behind an uncancelable wait window, then fetches the task again and opens
 * SelfInsuranceViewModel. CreatePayments hands the same init data to
 * SelfInsurancePromisedContributionsViewModel; Init must run before either action.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
	public class SelfInsurancePromisedContributionsWelcomeViewModel : ElbaViewModel, IInitableModel<SelfInsuranceViewModelInitInformationFull>
	{
		private readonly ISelfInsuranceApi selfInsuranceApi;
		private readonly IDialogs dialogs;
		private SelfInsuranceViewModelInitInformationFull initData;

		public override string Title => "";

		public SelfInsurancePromisedContributionsWelcomeViewModel(ISelfInsuranceApi selfInsuranceApi, IDialogs dialogs)
		{
			this.selfInsuranceApi = selfInsuranceApi;
			this.dialogs = dialogs;
		}

		public void Init(SelfInsuranceViewModelInitInformationFull data)
		{
			initData = data;
		}

		/// <summary>
		/// The empty array matches what the contributions screen sends when both contributions are
		/// hidden; the wait window cannot be cancelled while saving.
		/// </summary>
		public async Task<IActionResult> DidNotPay()
		{
			return await dialogs.NewWaitWindow()
				.SetUncancelable(true)
				.SetWaitText("Сохраняем данные")
				.SetAction(async () =>
				{
					await selfInsuranceApi.SaveSelfContributionPayment(initData.Task.Identity, new PromisedContributionSaveData[0]);
					return GoTo<SelfInsuranceViewModel, SelfInsuranceViewModelInitInformationFull>(
						new SelfInsuranceViewModelInitInformationFull(await selfInsuranceApi.GetTaskInfo(initData.Task.Identity), initData.TaskListView), ScreenHistory.SkipMyself);
				})
				.ShowAsync();
		}

		/// <summary>
		/// No API call happens here; the next screen builds its state from initData.Information in
		/// its own Init.
		/// </summary>
		public IActionResult CreatePayments()
		{
			return GoTo<SelfInsurancePromisedContributionsViewModel, SelfInsuranceViewModelInitInformationFull>(initData, ScreenHistory.SkipMyself);
		}
	}
}
