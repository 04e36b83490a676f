/*
 * Backs the payment screen for a set of planned payments by filling in the hooks of
 * BasePlannedPaymentPayViewModel. Bank payment calls, order-number checks and bank file downloads
 * all send the ids of the payments in Data, and the server answers for that whole set. Bank
 * information is copied from the init data in Inited and replaced by a fresh server copy in
 * ReloadData. UMoney, Sberbank download and saving planned payments are left as empty results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class PlannedPaymentPayViewModel : BasePlannedPaymentPayViewModel<PlannedPaymentPayInitInformationViewModel>
    {
		private readonly PlannedPaymentHelper plannedPaymentHelper;
		/// <summary>
		/// An empty array, so this screen offers no UMoney payments, and GoToUMoney below returns
		/// no action to match.
		/// </summary>
		protected override MobileSelfInsuranceUMoneyPayment[] UMoneyPayments { get; } = new MobileSelfInsuranceUMoneyPayment[0];

		public override string SumTitle => "Сумма, ₽";

		public PlannedPaymentPayViewModel(
			IOrganizationScope organizationScope,
			WaitWindowHelper waitWindowHelper,
			IServer server,
			ElbaWebLinkHelper elbaWebLinkHelper,
			KeyboardWaitHelper keyboardWaitHelper,
			IFilesService filesService,
			IDialogs dialogs,
			IDeviceInfo deviceInfo,
			ElbaEndpoint elbaEndpoint,
			IPlannedPaymentApi plannedPaymentApi,
			PlannedPaymentHelper plannedPaymentHelper)
			: base(organizationScope, waitWindowHelper,
				server, elbaWebLinkHelper, keyboardWaitHelper,
				filesService, dialogs, deviceInfo,
				elbaEndpoint, plannedPaymentApi)
		{
			this.plannedPaymentHelper = plannedPaymentHelper;
		}

		/// <summary>
		/// The number of payment orders needed is the number of payments, so this also sizes the
		/// number range checked in IsPaymentOrderAvailableFunc.
		/// </summary>
		protected override int Count => Data.Payments.Length;

	    public override decimal Sum
	    {
		    // The total of all payments in the init data, for example 1000 and 2500 give 3500.
		    get { return Data.Payments.Sum(x => x.Sum); }
	    }

	    /// <summary>
	    /// Null until Inited runs, then holds either the init data's copy or the latest server
	    /// reply from ReloadData.
	    /// </summary>
	    private Dictionary<Guid, MobileSelfInsuranceBankTaskInfo> banksInformation { get; set; }
	    protected override Dictionary<Guid, MobileSelfInsuranceBankTaskInfo> BanksInformation => banksInformation;

	    /// <summary>
	    /// Never assigned, so it stays false.
	    /// </summary>
	    protected override bool ShowCashInSberbank { get; }

	    protected override bool ShowAddToPlannedPayment => false;

	    public override string Title => "Оплата";

	    protected override void Inited()
	    {
		    base.Inited();

			// Runs after base.Inited, so the bank data is taken from Data as it stands once the
			// base initialization has finished.
			banksInformation = Data.BanksInformation;
	    }

	    protected override void SendAnalytics(string information)
	    {
		    plannedPaymentHelper.Log(information);
		}

	    /// <summary>
	    /// Shows the warning only when an internal method is selected, its number was already
	    /// printed, and the entered number still equals the method's first order number; any change
	    /// to the number hides it.
	    /// </summary>
	    public override string NumberInformation => (SelectedMethod.MethodType == PaymentMethodType.Internal && SelectedMethod.PaymentNumberAlreadyPrinted && PaymentOrder == SelectedMethod.FirstPaymentOrderNumber) ? "Вы уже скачивали платёжное поручение с\u00A0указанным номером. При необходимости его можно изменить." : null;

	    public override string NumberFieldHint => "№ платёжного поручения";

	    protected override void SendStatistic_ForChangePaymentOrder(string text)
		{
			plannedPaymentHelper.Log("Change " + text);
		}

		protected override SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.SpecificData GetSpecificDataForCompleteScreen()
		{
			// The retry callback reopens this same screen with the same Data and skips the current
			// screen in history, so going back does not land on a stale copy.
			return new SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData.SpecificData(Count, false,
				() => Task.FromResult(true),
				() => GoTo<PlannedPaymentPayViewModel, PlannedPaymentPayInitInformationViewModel>(Data, ScreenHistory.SkipMyself),
				SelfInsuranceAndPlannedPaymentCompleteViewModel.CompleteModeValue.PlannedPayment,
				Close,
				text => { plannedPaymentHelper.Log(text); },
				new PlannedPaymentHandlePaymentsSignatureBehavior(plannedPaymentApi));
		}
		
		protected override IActionResult GoToUMoney()
		{
			return new NoActionResult();
		}
		
		protected override Task<Stream> DownloadSber()
		{
			// An empty stream, since there is no Sberbank download for planned payments.
			return Task.FromResult((Stream)new MemoryStream(new byte[0]));
		}

		protected override Task<IActionResult> SavePlannedPayments()
		{
			return Task.FromResult((IActionResult)new NoActionResult());
		}

		protected override async Task ReloadData()
		{
			// Asks the server again for the same payment ids and replaces the bank information
			// shown on the screen.
			var newData = await plannedPaymentApi.GetBanksInformation(Data.Payments.Select(x => x.Id).ToArray());
			banksInformation = newData;
		}

		protected override Task<Stream> DownloadTXTForBank(int firstNumber, int lastNumber, Guid bankAccountId, MobileDownloadBankPayRequestFileType type)
		{ 
			return plannedPaymentApi.Download(Data.Payments.Select(x => x.Id).ToArray(), firstNumber, lastNumber, bankAccountId, type);
		}

	    protected override async Task<string> StartBankPay(PaymentMethod selectedMethod, System.Threading.CancellationToken token)
	    {
		    // The first order number comes from the FirstNumber property, not from the selected
		    // method.
		    return await plannedPaymentApi.StartBankPay(Data.Payments.Select(x => x.Id).ToArray(), FirstNumber, selectedMethod.BankAccount.Id);
	    }

	    protected override async Task<int[]> IsPaymentOrderAvailableFunc(Guid bankAccountId, int firstNumber)
	    {
		    // Passes Count so the server checks a run of numbers starting at firstNumber that is
		    // long enough for every payment.
		    return await plannedPaymentApi.IsPaymentOrderAvailable(Data.Payments.Select(x => x.Id).ToArray(), bankAccountId,
			    firstNumber,
			    this.Count);
	    }
    }
}
