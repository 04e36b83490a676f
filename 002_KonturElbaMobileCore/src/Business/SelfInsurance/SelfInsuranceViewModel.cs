/*
 * Drives the screen for the self-insurance contributions task. It takes the task and its info in
 * Init, derives the texts and flags the view binds to, lets the user edit the sum to pay, opens
 * child screens and completes the task. Init must run first, because almost every property reads
 * data, which stays null until then. Each child-screen callback rebuilds data through LoadData and
 * then calls ReloadView, so the view has to set ReloadView beforehand. SaveSum pushes sum edits to
 * the server and raises NeedReloadDataBeforePayment, so the next Complete first waits for that
 * command and reloads fresh task info.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
	/// <summary>
	/// Navigation hands this model the full init data through Init, including the task list entry,
	/// which child callbacks reuse to rebuild data.
	/// </summary>
	public class SelfInsuranceViewModel : ElbaViewModel, IInitableModel<SelfInsuranceViewModelInitInformationFull>
	{
		/// <summary>
		/// Non-breaking space, glued between short words in the user-facing texts so a line wrap
		/// cannot split them.
		/// </summary>
		const string nbsp = "\u00A0";
		readonly IInstallationHistory installationHistory;
		readonly IServer server;
		readonly ISelfInsuranceApi selfInsuranceApi;
		readonly IDialogs dialogs;
		readonly WaitWindowHelper waitWindowHelper;
		readonly SelfInsuranceAnalitics selfInsuranceAnalitics;
		readonly ICurrentPlatformDetector currentPlatformDetector;
		readonly IDatabase database;
		readonly IOrganizationContext organizationContext;
		/// <summary>
		/// Read from the database in Init after LoadData and null before that; TaxData and the
		/// closing-date subtitle yield null while it is null.
		/// </summary>
		Organization? organization;
		OrganizationRepository organizationRepository { get; }

		public override string Title => "Страховые взносы";
		/// <summary>
		/// Set by SaveSum and by every Complete; when true, Complete runs SyncAndReload before
		/// deciding how to finish.
		/// </summary>
		bool NeedReloadDataBeforePayment { get; set; }

		public string? WarningTextView { get; private set; }
		public bool ShowWarningText => StringHelpers.IsFilled(WarningTextView);
		public bool ShowCompletedText => data.Task.Completed;
		public string? FixedContributionsSumText => information.FixedContributions?.Sum(x => x.Sum)
			.FormatMoneyWithCopecksAndSpaces();

		/// <summary>
		/// Recomputed in each LoadData from Paid(), so it is false in demo mode.
		/// </summary>
		bool OrganizationIsPaid { get; set; }

		public string PfrInsuranceFloatSumText => information.PfrInsuranceFloat
			.FormatMoneyWithCopecksAndSpaces();

		/// <summary>
		/// Shown only when the income-based part exactly equals its limit.
		/// </summary>
		public string? PfrInsuranceFloatSumWarningText => information.PfrInsuranceFloat == information.PfrInsuranceFloatLimit
			? "Ваш доход настолько велик, что взносы достигли максимума – " + information.PfrInsuranceFloatLimit
				.FormatMoneyWithCopecksAndSpaces() + " ₽"
			: null;

		/// <summary>
		/// Gives null for each regime that does not apply. A patent count takes precedence over the
		/// organization's own patent flag, and ENVD is only listed for years before 2021; for
		/// example, USN with 2 patents in 2022 passes "УСН", null and the "2 …" phrase.
		/// </summary>
		string? TaxData => organization is object
			? StringHelpers.SeparateWithCommasAndConjunction(
				organization.IsUsn() ? "УСН" : null,
				organization.IsEnvd() && taskIdentity.Year < 2021 ? "ЕНВД" : null,
				information.MobilePatents.Count() > 0
					? $"{information.MobilePatents.Count()} {((decimal)information.MobilePatents.Count()).Plural("патенту", "патентам")}"
					: organization.IsPatent() ? "патенту" : null)
			: null;

		public bool ShowPfrInsuranceTaxDataSubtitle => StringHelpers.IsFilled(PfrInsuranceTaxDataSubtitle);
		
		public string? PfrInsuranceTaxDataSubtitle =>
			TaxData is object ? "Учитывается доход по " + TaxData : null;

		public bool ShowPfrInsuranceOrgClosingSubtitle => StringHelpers.IsFilled(PfrInsuranceOrgClosingSubtitle);

		public string? PfrInsuranceOrgClosingSubtitle =>
			organization?.ClosingDate.HasValue == true
				? @$"Потенциальный доход на патенте Эльба рассчитывает с{nbsp}учётом даты закрытия{nbsp}ИП — " +
				  organization.ClosingDate.GetDDMMYYYY()
				: null;

		/// <summary>
		/// Caps the displayed paid amount at the sum of PaymentsMax, with null counting as 0. For
		/// example, 50 000 paid against a 40 000 maximum shows 40 000.
		/// </summary>
		public string PaymentsSumText =>
			information.PaidLimitedByCalculatedTotal > (information.PaymentsMax?.Sum(x => x.Sum) ?? 0)
				? (information.PaymentsMax?.Sum(x => x.Sum) ?? 0).FormatMoneyWithCopecksAndSpaces() //Если больше чем считается то — это переплата по тому году 
				: information.PaidLimitedByCalculatedTotal.FormatMoneyWithCopecksAndSpaces();

		public string PaymentsSumHint => $"Платежи за {taskIdentity.Year} год";

		public string? PaymentsWarning
		{
			get
			{
				var pfrOverpayment = SelfInsuranceHelpers.CalculatePaymentOverpayment(information, MobileTaxReceiver.Pfr);
				var ffomsOverpayment = SelfInsuranceHelpers.CalculatePaymentOverpayment(information, MobileTaxReceiver.Ffoms);
				// Negative results are clamped to 0 so that a shortfall for one receiver does not
				// reduce the other's overpayment: Pfr 1 000 and Ffoms −300 give 1 000.
				var sumOverpayments = (pfrOverpayment > 0 ? pfrOverpayment : 0) + (ffomsOverpayment > 0 ? ffomsOverpayment : 0);
				return sumOverpayments > 0
					? "Переплата в этом году: " + sumOverpayments.FormatMoneyWithCopecksAndSpaces(true) + " ₽"
					: null;
			}
		}
		public string? Overpayments => information.Overpayments.Sum(x => x.SavedSum).FormatMoneyWithCopecksAndSpaces();
		public bool ShowOverpaymentsShowButton { get; private set; }
		public bool ShowOverpayments { get; private set; }

		/// <summary>
		/// Hidden while the COVID message is shown; the COVID variant below exposes the same inner
		/// condition for that message instead.
		/// </summary>
		public bool ShowCompleteTaskWithoutContributionsButton
			=> InnerNeedShowCompleteTaskWithoutContributionsButton && !ShowCovidMessage;

		bool NeedShowCompleteTaskWithoutContributionsButton { get; set; }

		public bool ShowCovidMessage => information.ShowCovidMessage;
		public string CovidMessage => information.CovidMessage;
		public bool ShowCovidNeedShowCompleteTaskWithoutContributionsButton => InnerNeedShowCompleteTaskWithoutContributionsButton;

		/// <summary>
		/// A null Sum gives false here, because the lifted comparison with null is false.
		/// </summary>
		bool InnerNeedShowCompleteTaskWithoutContributionsButton
			=> NeedShowCompleteTaskWithoutContributionsButton && Sum > 0;

		decimal? sum;

		public decimal? Sum
		{
			get => sum;
			// Every assignment sends the manual-change analytics event, including the ones made by
			// LoadData and ResetSumToCalculated.
			set
			{
				sum = value;
				selfInsuranceAnalitics.Send("ручная смена суммы");
			}
		}

		public string? SumWarning
		{
			get
			{
				// Lifted comparisons are false for a null Sum, so the second branch checks null
				// explicitly when a minimum is due. The maximum is checked first: with Max 5 500 a
				// Sum of 6 000 warns about the maximum, and a null Sum with Min 5 000 warns about
				// the minimum.
				if (Sum > information.MaxSumToPay)
				{
					return $@"Вы можете заплатить максимум {information.MaxSumToPay.FormatMoneyWithCopecksAndSpaces(true)} ₽";
				}
				if (Sum < information.MinSumToPay || (Sum == null && information.MinSumToPay > 0))
				{
					return $@"До конца года нужно заплатить {information.MinSumToPay.FormatMoneyWithCopecksAndSpaces(true)} ₽";
				}

				return null;
			}
		}

		/// <summary>
		/// Android always gets the long hint; other platforms get the short one only when the sum
		/// is editable.
		/// </summary>
		public string? SumHint
			=> IsAndroid()
				? SumHintInnerText
				: information.CanEditSum
					? "Итого"
					: SumHintInnerText;

		public string? SumHintInnerText => "Итого к уплате за " + taskIdentity.LongDescription;
		
		/// <summary>
		/// A null Sum against a non-null automatic sum counts as different, so the reset button
		/// shows then too.
		/// </summary>
		public bool ShowButtonForResetingSumToCalculated => ShowSumEditor && Sum != information.AutomaticCalculatedSum;

		public bool ShowSumEditor => information.CanEditSum;
		
		/// <summary>
		/// Parsed as (Completed &amp;&amp; Sum == 0) ? false : OrganizationIsPaid, which hides the
		/// button for a completed task with a zero sum.
		/// </summary>
		public bool ShowPayButton => data.Task.Completed && Sum == 0 ? false : OrganizationIsPaid;
		public bool ShowPayUntilQuarterEndMessage => information.ShowPayUntilQuarterEndMessage;
		public string? PayUntilQuarterEndMessage => information.PayUntilQuarterEndMessage;
		/// <summary>
		/// A null Sum disables the button, because both lifted comparisons are false.
		/// </summary>
		public bool PayButtonEnabled => Sum <= information.MaxSumToPay && Sum >= information.MinSumToPay;
		/// <summary>
		/// Matches Complete, which goes to payment only when Sum &gt; 0 and otherwise completes
		/// directly; a null Sum also gets the completion title.
		/// </summary>
		public string? PayButtonTitle => Sum > 0 ? "Выбрать способ оплаты" : "Завершить задачу";
		/// <summary>
		/// Null until Init; reading the derived properties earlier throws.
		/// </summary>
		SelfInsuranceViewModelInitInformationFull data { get; set; } = null!;
		MobileSelfInsuranceTaskInfo information => data.Information;

		public MobileSelfInsuranceTaskInfo InformationForTests => data.Information;
		MobileTaskIdentity taskIdentity => data.Task.Identity;
		/// <summary>
		/// Must be assigned by the view before any modal callback or SyncAndReload runs, because
		/// they invoke it without a null check.
		/// </summary>
		public Action? ReloadView { get; set; }

		public SelfInsuranceViewModel(
			OrganizationRepository organizationRepository,
			IInstallationHistory installationHistory,
			IServer server,
			ISelfInsuranceApi selfInsuranceApi,
			IDialogs dialogs,
			WaitWindowHelper waitWindowHelper,
			SelfInsuranceAnalitics selfInsuranceAnalitics,
			ICurrentPlatformDetector currentPlatformDetector,
			IDatabase database,
			IOrganizationContext organizationContext)
		{
			this.installationHistory = installationHistory;
			this.server = server;
			this.selfInsuranceApi = selfInsuranceApi;
			this.dialogs = dialogs;
			this.waitWindowHelper = waitWindowHelper;
			this.selfInsuranceAnalitics = selfInsuranceAnalitics;
			this.currentPlatformDetector = currentPlatformDetector;
			this.database = database;
			this.organizationContext = organizationContext;
			this.organizationRepository = organizationRepository;
			// Tags the analytics events this model sends as coming from the task screen.
			selfInsuranceAnalitics.SetPlace("Task");
		}

		public void Init(SelfInsuranceViewModelInitInformationFull data)
		{
			LoadData(data);
			// Runs after LoadData, so during that first LoadData call the organization is still
			// unset.
			organization = database.GetByIdOrDefault<Organization>(organizationContext.Require());
		}

		void LoadData(SelfInsuranceViewModelInitInformationFull data)
		{
			// Stored before the lines below, because information reads data.Information.
			this.data = data;

			// отображаем либо переплаты либо кнопку отображения переплат
			var overpaymentsSectionAnalytics = !information.HideOverpaymentsSection;
			var overpaymentsExists = information.Overpayments.EmptyIfNull().Any(x => x.SavedSum > 0); // это чтобы отображалась ошибка если включена секция переплат, но их нет
			// The section shows either the list or the button, never both; when the section is
			// hidden both are false. A null list is treated as empty.
			ShowOverpayments = overpaymentsSectionAnalytics && overpaymentsExists;
			ShowOverpaymentsShowButton = overpaymentsSectionAnalytics && !overpaymentsExists;

			OrganizationIsPaid = Paid();
			if (!OrganizationIsPaid)
			{
				// Assigned only when unpaid; the Android and other-platform texts differ only in
				// their spacing around the dash.
				WarningTextView =
					IsAndroid()
						? @"Оплатите Эльбу, чтобы выполнить задачу.
Это" + nbsp + @"можно сделать в"+nbsp+@"браузере —"+nbsp+@"в"+nbsp+@"разделе «Тарифы"+nbsp+@"и"+nbsp+@"оплата»."
						: @"Оплатите Эльбу, чтобы выполнить задачу. Это" + nbsp + @"можно сделать в"+nbsp+@"браузере"+nbsp+@"—"+nbsp+@"в"+nbsp+@"разделе «Тарифы"+nbsp+@"и"+nbsp+@"оплата».";
			}

			// Offered only for a paid organization whose task is not completed yet and allows
			// completing without contributions.
			NeedShowCompleteTaskWithoutContributionsButton =
				OrganizationIsPaid && data.Information.CanCompleteTaskWithoutContributions && !data.Task.Completed;
			
			// A manual sum from the server wins over the automatic one.
			Sum = information.ManualSumToPay ?? information.AutomaticCalculatedSum;
		}

		/// <summary>
		/// With Sum equal to the automatic value, SaveSum pushes null, which clears the manual
		/// override on the server if the sum is within bounds.
		/// </summary>
		public IActionResult ResetSumToCalculated()
		{
			Sum = information.AutomaticCalculatedSum;
			SaveSum();
			return new NoActionResult();
		}

		public IActionResult ViewFixedContributions()
		{
			selfInsuranceAnalitics.Send("GoTo фиксированная часть");
			return
				GoTo<SelfInsuranceFixedSumViewModel, SelfInsuranceViewModelInitInformation>(data, ScreenHistory.Push);
		}

		public IActionResult ChangePfrInsurances()
		{
			// Captured before the modal opens so the callback can tell whether the income was
			// changed.
			var oldManualSum = data.Information.ManualYearIncome;
			selfInsuranceAnalitics.Send("GoTo процент от дохода свыше 300 тыс.");
			return GoToModal<SelfInsurancePfrViewModel, SelfInsuranceViewModelInitInformationFull>(data, async result =>
			{
				var resultData = (MobileSelfInsuranceTaskInfo)result;

				if (resultData.ManualYearIncome != oldManualSum)
				{
					await this.waitWindowHelper.Wait(
						async () =>
						{
							var newManualSum = resultData.ManualYearIncome;
							// This compares the income and the automatic income returned by the
							// modal, so the null reset applies when the newly entered income
							// equals the automatic one.
							if (newManualSum ==
							    resultData.AutoYearIncome) // Если вдруг он вернул эту же сумму, то мы ничего не сохраняем (передавая null)
								newManualSum = null;

							// Saves first and then refetches the task info, so the sums shown
							// afterwards are the server's recalculation rather than the modal's
							// copy.
							await selfInsuranceApi.SaveManualYearIncome(data.Task.Identity, newManualSum);

							resultData = await selfInsuranceApi.GetTaskInfo(taskIdentity);
							return new NoActionResult();
						}, "Сохраняем изменения");
				}

				// When the income is unchanged, the modal's returned info is used as is, without a
				// server call.
				data.Information = resultData;
				var newData = new SelfInsuranceViewModelInitInformationFull(resultData, data.TaskListView);
				LoadData(newData);
				ReloadView!();
			});
		}

		/// <summary>
		/// Uses the payments modal's returned info directly; this method makes no server call
		/// itself.
		/// </summary>
		public IActionResult ChangePayments()
		{
			selfInsuranceAnalitics.Send("GoTo платежи за год");
			return GoToModal<SelfInsurancePaymentsViewModel, SelfInsuranceViewModelInitInformation>(data, (object result) =>
			{
				var resultData = (MobileSelfInsuranceTaskInfo)result;
				data.Information = resultData;
				var newData = new SelfInsuranceViewModelInitInformationFull(resultData, data.TaskListView);
				LoadData(newData);
				ReloadView!();
			});
		}

		public IActionResult SaveSum()
		{
			// A null Sum fails both comparisons, so nothing is pushed. Null is sent when Sum
			// equals the automatic value: with automatic 10 000, a Sum of 12 000 pushes 12 000 and
			// a Sum of 10 000 pushes null.
			if (Sum >= information.MinSumToPay && Sum <= information.MaxSumToPay)
			{
				NeedReloadDataBeforePayment = true;

				server.Push(new UpdatePaySelfInsuranceTotalSumToPayCommand(taskIdentity,
					Sum != information.AutomaticCalculatedSum ? Sum : default(decimal?)));
			}

			return new NoActionResult();
		}

		public IActionResult ChangeOverpayments()
		{
			selfInsuranceAnalitics.Send("GoTo переплаты с прошлого года");
			return GoToModal<SelfInsuranceOverpaymentsViewModel, SelfInsuranceViewModelInitInformation>(data, (object? resultData) =>
			{
				var resultInfo = (MobileSelfInsuranceTaskInfo?)resultData;
				// A null result, for example when the modal is dismissed, leaves the current state
				// untouched.
				if (resultInfo == null)
					return;

				LoadData(new SelfInsuranceViewModelInitInformationFull(resultInfo, data.TaskListView));
				ReloadView!();
			});
		}

		/// <summary>
		/// Runs in an uncancelable wait window. It awaits completion of an update command carrying
		/// the current Sum, pulls, refetches the task info and rebuilds the screen from it.
		/// </summary>
		async Task SyncAndReload()
		{
			await dialogs.NewWaitWindow()
				.SetWaitText("Сохраняем данные")
				.SetUncancelable(true)
				.SetAction(async () =>
				{
					await server.WaitForCompletion(new UpdatePaySelfInsuranceTotalSumToPayCommand(taskIdentity, Sum), CancellationToken.None);
					await server.Pull();
					var responseInformation = await selfInsuranceApi.GetTaskInfo(data.Task.Identity); // чтобы заново посчитать значения в таске, а не в модели из кдр линии
					LoadData(new SelfInsuranceViewModelInitInformationFull(responseInformation, data.TaskListView));

					ReloadView!();
				}).ShowAsync();
		}

		bool Paid()
		{
			// Demo mode always counts as unpaid, whatever the stored organization says.
			if (installationHistory.DemoMode)
				return false;

			var org = organizationRepository.Get();
			return org.Paid;
		}

		bool IsAndroid()
		{
			return this.currentPlatformDetector.GetPlatform() == MobilePlatform.Android;
		}

		public async Task<IActionResult> Complete()
		{
			if (NeedReloadDataBeforePayment)
				await SyncAndReload();
			// Set unconditionally, so any later Complete on this screen syncs first.
			NeedReloadDataBeforePayment = true;

			// A zero, negative or null Sum skips payment and completes the task directly.
			if (Sum > 0)
			{
				selfInsuranceAnalitics.Send("GoTo оплата");
				return GoToFullscreen<SelfInsurancePlannedPaymentViewModel, SelfInsuranceViewModelInitInformation>(data,
					ScreenHistory.Push);
			}
			else
			{
				selfInsuranceAnalitics.Send("завершаем задачу с 0 суммой");
				return await waitWindowHelper.Save(
					async () =>
					{
						// Completes the task on the server, pulls the changes, then resets
						// navigation to the main tabbed page.
						await this.selfInsuranceApi.CompleteTaskAndCreatePromises(taskIdentity);
						await this.server.Pull();
						return GoToFullscreen<MainPageTabbedModel>(ScreenHistory.Reset);
					});
			}
		}

		/// <summary>
		/// Completion runs only from the alert's main button; the hide button just closes the
		/// alert. The method returns whatever result the alert produces.
		/// </summary>
		public async Task<IActionResult> CompleteWithoutContributions()
		{
			var completeButton = new ButtonForAlert(
				"Завершить без оплаты",
				async () =>
				{
					return await waitWindowHelper.Save(async () =>
					{
						selfInsuranceAnalitics.Send("завершаем задачу без оплаты");
						await this.selfInsuranceApi.CompleteTaskWithoutPromises(taskIdentity);
						await this.server.Pull();
						return GoToFullscreen<MainPageTabbedModel>(ScreenHistory.Reset);
					});
				});

			return await dialogs.NewAlert()
				.SetTitle("Задача будет завершена")
				.SetMessage("Сумма взносов из этой задачи перенесётся в задачу за следующий квартал")
				.SetMainButton(completeButton, false)
				.SetHideButton("Отменить")
				.SetBoldOnMainButtonOnIos(true)
				.ShowAsync();
		}
	}
}
