/*
 * Backs a settings screen by exposing flags and texts that decide which blocks appear: tariff,
 * in-app purchase, bonus, notification switches, pin code and background updates. It also exposes
 * actions that return IActionResult values for navigation, alerts, dialogs or web pages. Init must
 * run before the notification switches are read, because it fills selectedTypes; it also computes
 * the tariff text, the incomplete-purchase flag, the push-auth flag and the background mode.
 * LoadDataAsync only keeps the cancellation token that the purchase calls use later. Purchase
 * retry and the return from account deletion pull from the server and rerun Init to refresh this
 * state.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Api.Exceptions;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Iap;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.Business.Push;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Organization = Kontur.Elba.Mobile.Core.DomainModel.Organizations.Organization;
using OrganizationRepository = Kontur.Elba.Mobile.Core.DomainModel.Organizations.OrganizationRepository;
using BackgroundUpdateSettingStore=Kontur.Elba.Mobile.Core.DomainModel.BackgroundUpdateSettingStore;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
	public class SettingsViewModel : ElbaViewModel, IInitableModel, IAsynchronousModel
	{
		/// <summary>
		/// Stays null until Init runs; Init then always sets it to true or false.
		/// </summary>
		private bool? PushAuthEnabled { get; set; }

		public string PushAuthBottomTextForUser
		{
			get
			{
				// Before Init has run, no text is shown.
				if (PushAuthEnabled.HasValue)
				{
					return PushAuthEnabled.Value
						? "У вас включен вход в Эльбу по паролю\nи\u00A0уведомлению"
						: "В Эльбу можно входить по паролю\nи\u00A0уведомлению. Включите это в Настройках\nсервиса в браузере";
				}
				return "";
			}
		}

		public bool LoggedInAtLeastOnce { get; private set; }

		/// <summary>
		/// Stored by LoadDataAsync. RetryPurchaseAsync falls back to CancellationToken.None when it
		/// is null, while GoToInappPurchase passes it on as it is.
		/// </summary>
		private CancellationToken? cancellationToken;
		/// <summary>
		/// Loaded by Init and replaced by the combobox callback in ChangeBackgroundLoadingMode;
		/// CurrentBackgroundUpdateModeTitle is derived from it on each read.
		/// </summary>
		public Kontur.Elba.Mobile.Core.DomainModel.BackgroundUpdateMode CurrentBackgroundUpdateMode;

		private MobilePlatform currentPlatform { get; set; }
		/// <summary>
		/// Computed once in the constructor and not refreshed, so a change in organization count
		/// shows only on a new instance.
		/// </summary>
		private readonly bool haveManyOrganizations;

		public SettingsViewModel(
			IPinCodeService pinCodeService,
			IPushNotificationService pushNotificationService,
			IServer server,
			IInstallationHistory installationHistory,
			PushNotificationsSettingsStore pushNotificationsSettingsStore,
			PinCodeSettingsStore pinCodeSettingsStore,
			OrganizationRepository organizationRepository,
			UserSettingsRepository userSettingsRepository,
			IBackgroundUpdatingManager backgroundUpdatingManager,
			BackgroundUpdateSettingStore backgroundUpdateSettingStore,
			IGoToComboboxHelper comboboxHelper,
			IAbonentContext abonentContext,
			NewOrganizationBonusHelper newOrganizationBonusHelper,
			WaitWindowHelper waitWindowHelper,
			ElbaWebLinkHelper elbaWebLinkHelper,
			IDeviceInfo deviceInfo,
			ElbaEndpoint elbaEndpoint,
			IAlert alert,
			BonusBlocksManager bonusBlocksManager,
			ICurrentPlatformDetector currentPlatformDetector,
			IDialogs dialogs,
			IIapService iapService,
			ILog log,
			OrganizationSelectionService organizationSelectionService,
			GoToWebWithAuthHelper goToWebWithAuthHelper,
			ExceptionsHandler exceptionsHandler,
			IScreenNavigator screenNavigator
		)
		{
			this.pinCodeService = pinCodeService;
			this.pushNotificationService = pushNotificationService;
			this.server = server;
			this.installationHistory = installationHistory;
			this.pushNotificationsSettingsStore = pushNotificationsSettingsStore;
			this.pinCodeSettingsStore = pinCodeSettingsStore;
			this.organizationRepository = organizationRepository;
			this.userSettingsRepository = userSettingsRepository;
			this.backgroundUpdatingManager = backgroundUpdatingManager;
			this.backgroundUpdateSettingStore = backgroundUpdateSettingStore;
			this.comboboxHelper = comboboxHelper;
			this.newOrganizationBonusHelper = newOrganizationBonusHelper;
			this.waitWindowHelper = waitWindowHelper;
			this.elbaWebLinkHelper = elbaWebLinkHelper;
			this.deviceInfo = deviceInfo;
			this.elbaEndpoint = elbaEndpoint;
			this.alert = alert;
			this.bonusBlocksManager = bonusBlocksManager;
			this.dialogs = dialogs;
			this.iapService = iapService;
			this.log = log;
			this.goToWebWithAuthHelper = goToWebWithAuthHelper;
			this.exceptionsHandler = exceptionsHandler;
			this.screenNavigator = screenNavigator;

			// Manager status, organization count and platform are captured once here; Init does
			// not recompute them.
			IsNotManager = !abonentContext.IsManager();
			haveManyOrganizations = organizationSelectionService.HaveManyOrganizations();
			currentPlatform = currentPlatformDetector.GetPlatform();
		}

		private PushNotificationType[] selectedTypes;
		private readonly IPinCodeService pinCodeService;
		private readonly IPushNotificationService pushNotificationService;
		private readonly IServer server;
		private readonly IInstallationHistory installationHistory;
		private readonly PushNotificationsSettingsStore pushNotificationsSettingsStore;
		private readonly PinCodeSettingsStore pinCodeSettingsStore;
		private readonly OrganizationRepository organizationRepository;
		private readonly UserSettingsRepository userSettingsRepository;
		private readonly IBackgroundUpdatingManager backgroundUpdatingManager;
		private readonly BackgroundUpdateSettingStore backgroundUpdateSettingStore;
		private readonly IGoToComboboxHelper comboboxHelper;
		private readonly NewOrganizationBonusHelper newOrganizationBonusHelper;
		private readonly WaitWindowHelper waitWindowHelper;
		private readonly ElbaWebLinkHelper elbaWebLinkHelper;
		private readonly IDeviceInfo deviceInfo;
		private readonly ElbaEndpoint elbaEndpoint;
		private readonly IAlert alert;
		private readonly BonusBlocksManager bonusBlocksManager;
		private readonly IDialogs dialogs;
		private readonly IIapService iapService;
		private readonly ILog log;
		private readonly GoToWebWithAuthHelper goToWebWithAuthHelper;
		private readonly ExceptionsHandler exceptionsHandler;
		private readonly IScreenNavigator screenNavigator;


		public override string Title => AllowInappPurchase
			? "Настройки и оплата"
			: "Настройки";
		/// <summary>
		/// Requires a stored organization, iOS, a free, trial or new-reward organization, a
		/// non-manager user, a single organization and no demo mode. Because it also reads the
		/// retry and loading flags, it turns false while either purchase operation is running,
		/// which hides the purchase entry during that time.
		/// </summary>
		public bool AllowInappPurchase => organizationRepository.Get() is Organization organization 
			&& currentPlatform == MobilePlatform.Ios 
			&& (IsFree(organization) || organization.IsTrial || organization.IsNewIpReward) 
			&& IsNotManager 
			&& !HasIncompletePurchase
			&& !PurchaseRetryInProgress
			&& !TariffsIsLoading
			&& !haveManyOrganizations
			&& !InDemoMode;

		public bool PurchaseRetryInProgress { get; private set; }

		public bool HasIncompletePurchase { get; private set; }
		public bool TariffsIsLoading { get; private set; }


		public override DemoRegistrationBlockMode DemoRegistrationBlockMode => DemoRegistrationBlockMode.Short;


		public string BonusText => bonusBlocksManager.GetText(true);

		public string BonusTitle => bonusBlocksManager.GetTitle(true);

		public string BonusButtonText => bonusBlocksManager.GetButtonText();

		public MobileSpecialOfferAppearanceType BonusOfferType => bonusBlocksManager.OfferType;

		/// <summary>
		/// IsFree() with no argument reads the organization from the repository on every access of
		/// this property.
		/// </summary>
		public bool ShowGoToTariffsBlock => IsFree() && !InDemoMode && IsNotManager && !ShowNewOrganizationSetInnBlock;

		public bool IsNotManager { get; private set; }
		public bool ShowTurnOnNotificationsButton => IsNotManager && !IsSystemPushesTurnedOn && !InDemoMode;
		/// <summary>
		/// &amp;&amp; binds tighter than ||, so demo mode shows the switches whatever the manager
		/// and system push states are.
		/// </summary>
		public bool ShowNotificationsSwitches => IsNotManager && IsSystemPushesTurnedOn || InDemoMode;


		public string CurrentBackgroundUpdateModeTitle => BackgroundUpdateModeCaptionHelper.GetTitle(CurrentBackgroundUpdateMode);

		private bool IsSystemPushesTurnedOn => pushNotificationService.SystemNotificationsTurnedOn();

		private bool InDemoMode => installationHistory.DemoMode;

		/// <summary>
		/// Needs both an active pin code and fingerprint support reported by the device.
		/// </summary>
		public bool TouchIdIsAvailable => PinCodeTurnedOn && pinCodeService.IsFingerprintAvailable();

		public bool ShowNewOrganizationTermsButton => newOrganizationBonusHelper.ShowNewOrganizationTermsButton;

		/// <summary>
		/// The getter reports off whenever the pin code is off, even if the stored touch flag is
		/// set; the setter writes only the touch flag.
		/// </summary>
		public bool TouchIdTurnedOn
		{
			get { return pinCodeSettingsStore.IsTurnedOn() && pinCodeSettingsStore.IsTurnedOnTouchId(); }
			set { pinCodeSettingsStore.SetTurnedOnTouchId(value); }
		}

		/// <summary>
		/// Same pattern as TouchIdTurnedOn: the timeout reads as off while the pin code is off.
		/// </summary>
		public bool PinCodeTimeoutTurnedOn
		{
			get { return pinCodeSettingsStore.IsTurnedOn() && pinCodeSettingsStore.IsTurnedOnTimout(); }
			set { pinCodeSettingsStore.SetTurnedOnTimout(value); }
		}

		public bool ShowBonusBlock => !InDemoMode && !ShowNewOrganizationSetInnBlock && bonusBlocksManager.CanGetBonusOnSettings;
		public bool PinCodeTurnedOn => pinCodeSettingsStore.IsTurnedOn();
		
		public bool PaymentNotificationsEnabled
		{
			// Relies on Init having filled selectedTypes; the setter then refreshes that cache.
			get { return selectedTypes.Contains(PushNotificationType.PaymentImported); }
			set
			{
				// In demo mode an alert is shown and the stored notification types are left
				// untouched.
				if (InDemoMode)
				{
					alert.Show(new AlertData("Возможность недоступна в демоверсии"), new ButtonForAlert("ОК"), false, onFinishWithResult: () => new NoActionResult());
					return;
				}
				SetSelectedMobilePushNotificationType(new[] { PushNotificationType.PaymentImported }, value);
			}
		}

		public bool TaskAndReportStatusChangedNotificationsEnabled
		{
			get
			{
				// Reads as on only when all three types are selected. For example, with Task and
				// ReportStatusChanged selected but LetterReceived missing, the switch shows off,
				// and turning it on appends all three.
				return selectedTypes.Contains(PushNotificationType.ReportStatusChanged)
				    && selectedTypes.Contains(PushNotificationType.Task)
				    && selectedTypes.Contains(PushNotificationType.LetterReceived);
			}
			set
			{
				if (InDemoMode)
				{
					alert.Show(new AlertData("Возможность недоступна в демоверсии"), new ButtonForAlert("ОК"), false, onFinishWithResult: () => new NoActionResult());
					return;
				}
				SetSelectedMobilePushNotificationType(new[] { PushNotificationType.Task, PushNotificationType.ReportStatusChanged, PushNotificationType.LetterReceived }, value);
			}
		}

		public bool SpecialOffersNotificationEnabled
		{
			get { return selectedTypes.Contains(PushNotificationType.SpecialOffers); }
			set
			{
				if (InDemoMode)
				{
					alert.Show(new AlertData("Возможность недоступна в демоверсии"), new ButtonForAlert("ОК"), false, onFinishWithResult: () => new NoActionResult());
					return;
				}
				SetSelectedMobilePushNotificationType(new[] { PushNotificationType.SpecialOffers }, value);
			}
		}

		/// <summary>
		/// Sets PurchaseRetryInProgress first, so AllowInappPurchase is false for the whole retry.
		/// It then completes the pending transaction, pulls from the server and reruns Init, which
		/// recomputes HasIncompletePurchase and the tariff text. Cancellation is swallowed
		/// silently. Any other error is logged and shown in a dialog. The finally block clears the
		/// flag on every path.
		/// </summary>
		public async Task<IActionResult> RetryPurchaseAsync()
		{
			try
			{
				PurchaseRetryInProgress = true;
				await iapService.TryCompleteTransaction(cancellationToken ?? CancellationToken.None);
				await server.Pull();
				Init();
			}
			catch (OperationCanceledException) { }
			catch (Exception exception)
			{
				log.Error("In-App Purchase error", exception);
				await dialogs
					.NewAlert()
					.SetData("Всё равно не получается", "Попробуйте позже ещё раз")
					.ShowAsync();
			}
			finally
			{
				PurchaseRetryInProgress = false;
			}
			return NoActionResult.Instance;
		}

		public string Tariff { get; private set; }

		/// <summary>
		/// Reads the organization from the repository on each access and shows only while its Inn
		/// is not filled.
		/// </summary>
		public bool ShowNewOrganizationSetInnBlock => IsNotManager && newOrganizationBonusHelper.CanGetNewOrganizationBonus && organizationRepository.Get().Inn.IsNotFilled();

		public bool ShowTariffsBlock => IsNotManager && !InDemoMode;

		public bool ShowDemoRegistrationBlock => InDemoMode;

		public IActionResult GoToRequisites()
		{
			return GoToFullscreen<RequisitesViewModel>();
		}

		/// <summary>
		/// Exits early if purchase is not allowed or an operation is already running, which guards
		/// against repeated taps. Offer loading sets TariffsIsLoading, and the finally block clears
		/// it after the try's return value has been computed. A cancelled load falls through to
		/// NoActionResult at the end.
		/// </summary>
		public async Task<IActionResult> GoToInappPurchase()
		{
			if (!AllowInappPurchase || TariffsIsLoading || PurchaseRetryInProgress)
				return NoActionResult.Instance;

			try
			{
				TariffsIsLoading = true;
				// The awaited offers with actual prices become the init data of the tariff list
				// screen, which is pushed onto the screen history.
				return GoToFullscreen<TariffListViewModel, TariffListViewModel.InitData>(new TariffListViewModel.InitData(await iapService.GetOffersWithActualPrice(cancellationToken)), ScreenHistory.Push);
			}
			catch (OperationCanceledException) { }
			catch (Exception exception)
			{
				log.Error("Iap Loading tariffs error", exception);
				return new AlertActionResult(new AlertData("Не удалось открыть", "Попробуйте позже ещё раз"));
			}
			finally
			{
				TariffsIsLoading = false;
			}
			return NoActionResult.Instance;
		}

		/// <summary>
		/// When IsOldUrlAndroid is false, GetChooseTariffUrl is passed as a delegate rather than as
		/// a finished string. Otherwise the plain tariff page address is opened directly.
		/// </summary>
		public IActionResult GetGoToTariffs()
		{
			if (!deviceInfo.IsOldUrlAndroid())
				return new GoToUrlActionResult(GetChooseTariffUrl, true, false);

			return new GoToUrlActionResult(elbaEndpoint.GetBaseServerUrl() + "/Billing/Tariffs/ChooseTariff");

		}

		/// <summary>
		/// Asks the link helper for a link whose returnUrl parameter holds the URL-encoded tariff
		/// page address. If the helper returns null, it falls back to the plain tariff page
		/// address.
		/// </summary>
		private async Task<string> GetChooseTariffUrl()
		{
			return await elbaWebLinkHelper.Get("returnUrl=" + WebUtility.UrlEncode(elbaEndpoint.GetBaseServerUrl() + "/Billing/Tariffs/ChooseTariff"))
			       ?? elbaEndpoint.GetBaseServerUrl() + "/Billing/Tariffs/ChooseTariff";
		}

		public IActionResult SetOrDisablePinCodeMode()
		{
			if (InDemoMode)
				return new AlertActionResult("В демоверсии нельзя установить код на вход");

			// The same action opens the pin screen in Disable mode when a pin code is set and in
			// Set mode otherwise.
			return GoTo<PinCodeSetViewModel, PinCodeSetPageMode>(PinCodeTurnedOn ? PinCodeSetPageMode.Disable : PinCodeSetPageMode.Set, ScreenHistory.Push);
		}

		/// <summary>
		/// Four cases. Demo mode shows an alert. Pin off with fingerprint available asks the user
		/// to set a pin first. Fingerprint unavailable shows a dialog whose button opens the
		/// phone's settings, whatever the pin state. Otherwise nothing happens. lockType is
		/// inserted into the texts.
		/// </summary>
		public async Task<IActionResult> TouchIdSwitchClick(string lockType)
		{
			if (InDemoMode)
				return new AlertActionResult("Возможность недоступна в демоверсии");

			if (!PinCodeTurnedOn && pinCodeService.IsFingerprintAvailable())
				return new AlertActionResult("Для включения " + lockType + " установите код на вход");

			return !pinCodeService.IsFingerprintAvailable()
				? await dialogs
					.NewAlert()
					.SetTitle("Чтобы использовать " + lockType + " для входа в Эльбу, включите его в настройках телефона")
					.SetMainButton(new ButtonForAlert("Перейти в настройки", () => new GoToAppSettingsActionResult(GoToAppSettingsActionResult.SettingsScreen.TouchId)), false)
					.ShowAsync()
				: new NoActionResult();
		}

		public IActionResult ChangePinCodeMode()
		{
			if (InDemoMode)
				return new AlertActionResult("Возможность недоступна в демоверсии");

			return GoTo<PinCodeSetViewModel, PinCodeSetPageMode>(PinCodeSetPageMode.Change , ScreenHistory.Push);
		}
		
		public IActionResult GoToNewOrganizationBonusTermsWeb()
		{
			return NewOrganizationBonusHelper.GoToNewOrganizationBonusTermsWeb();
		}

		/// <summary>
		/// HasIncompletePurchase must be computed before GetTariffText, because the tariff text
		/// reads it. Called again after purchase retry and after the account-deletion check.
		/// </summary>
		public void Init()
		{
			HasIncompletePurchase = !iapService.IsPurchaseCompleted() && iapService.IsAbonentAllowedToPurchase();
			LoggedInAtLeastOnce = installationHistory.LoggedInAtLeastOnce;
			selectedTypes = pushNotificationsSettingsStore.GetOrCreate().SelectedTypes;
			Tariff = GetTariffText();
			var userSettings = userSettingsRepository.GetSettings();
			// True only when user settings exist and their two-factor type is Push.
			PushAuthEnabled = userSettings != null && userSettings.TwoFactorAuthenticationType == MobileTwoFactorAuthenticationType.Push;

			CurrentBackgroundUpdateMode = backgroundUpdateSettingStore.GetCurrentMode();
		}

		public async Task<IActionResult> ChangeBackgroundLoadingMode()
		{
			if (InDemoMode)
				return new AlertActionResult("Возможность недоступна в демоверсии");

			// Lists every BackgroundUpdateMode value, with the current mode passed in so it can be
			// marked as selected.
			var data = new ComboboxViewModelInputData<Kontur.Elba.Mobile.Core.DomainModel.BackgroundUpdateMode>
			{
				Title = "Фоновая загрузка данных",
				Items = EnumHelpers.GetAllValues<Kontur.Elba.Mobile.Core.DomainModel.BackgroundUpdateMode>().WrapToComboboxDataWrapDictionary(
					CurrentBackgroundUpdateMode)
			};

			return await comboboxHelper.GoToCombobox(data, comboboxResult =>
			{
				// When the result does not need saving, the mode, the store and the manager all
				// stay unchanged.
				if (!comboboxResult.NeedSave)
					return;

				var oldMode = CurrentBackgroundUpdateMode;
				CurrentBackgroundUpdateMode = comboboxResult.SelectedValue;
				backgroundUpdateSettingStore.SetMode(comboboxResult.SelectedValue);

				// The manager starts only on a change from Off to another mode. Switching between
				// two non-Off modes leaves it running without a restart, and choosing Off stops it
				// even if it was already off.
				if (oldMode == Kontur.Elba.Mobile.Core.DomainModel.BackgroundUpdateMode.Off && comboboxResult.SelectedValue != Kontur.Elba.Mobile.Core.DomainModel.BackgroundUpdateMode.Off)
					backgroundUpdatingManager.Start();

				if (comboboxResult.SelectedValue == Kontur.Elba.Mobile.Core.DomainModel.BackgroundUpdateMode.Off)
					backgroundUpdatingManager.Stop();
			});
		}

		/// <summary>
		/// A null argument means the organization is loaded from the repository. An organization
		/// counts as free when its tariff name equals either of the two compared strings or its
		/// level is Single.
		/// </summary>
		private bool IsFree(Organization organization = null)
		{
			if (organization == null)
				organization = organizationRepository.Get();
			return organization.CurrentTariff == "На старт" || organization.CurrentTariff == "Не оплачен" || organization.TariffLevel == MobileTariffLevel.Single;
		}

		/// <summary>
		/// Checks run in a fixed order. First, an incomplete purchase on a free, trial or
		/// new-reward organization. Then the free mode. Then trial or reward with its paid-till
		/// date. Then a count of more than one organization. Finally, the named tariff with its
		/// date.
		/// </summary>
		private string GetTariffText()
		{
			var organization = organizationRepository.Get();
			if (HasIncompletePurchase && (IsFree(organization) || organization.IsTrial || organization.IsNewIpReward))
				return "Почти оплаченный";
			if (IsFree(organization))
				return "Бесплатный режим";
			if (organization.IsTrial || organization.IsNewIpReward)
				return "Пробный режим до " + organization.PaidTill.FormatAsDateAndMonthAndOptionalYear();
			if (organization.OrganizationCount > 1)
				return "Оплачено " + organization.OrganizationCount + " " + ((decimal)organization.OrganizationCount).Plural("организация", "организации", "организаций") + " до " + organization.PaidTill.FormatAsDateAndMonthAndOptionalYear();
			return "Тариф «" + organization.CurrentTariff + "» до " + organization.PaidTill.FormatAsDateAndMonthAndOptionalYear();
		}

		/// <summary>
		/// Appends or removes each given type in the store and then rereads the settings. It clears
		/// a true PushUserDeclined flag, refreshes the selectedTypes cache and queues
		/// UpdatePushSettingsCommand so the server gets the new selection.
		/// </summary>
		private void SetSelectedMobilePushNotificationType(PushNotificationType[] notificationTypes, bool value)
		{
			foreach (var notificationType in notificationTypes)
			{
				if (value)
				{
					pushNotificationsSettingsStore.Append(notificationType);
				}
				else
				{
					pushNotificationsSettingsStore.Remove(notificationType);
				}
			}

			var notificationSettings = pushNotificationsSettingsStore.GetOrCreate();

			// Any switch change, whether on or off, clears a stored decline flag.
			if (notificationSettings.PushUserDeclined == true)
			{
				pushNotificationsSettingsStore.Modify(nf => nf.PushUserDeclined = false);
			}

			// The Modify call above changes only PushUserDeclined, so the types read before it
			// still match the store.
			selectedTypes = notificationSettings.SelectedTypes;

			server.Push(new UpdatePushSettingsCommand());
		}

		/// <summary>
		/// Asks the platform to turn on system notifications before pushing the fullscreen
		/// notifications screen.
		/// </summary>
		public IActionResult TurnOnPush()
		{
			pushNotificationService.TurnOnSystemPushNotifications();
			return new GoToFullscreenActionResult(typeof(TurnOnPushNotificationsViewModel), ScreenHistory.Push);
		}


		public IActionResult GoToPincodeSettings()
		{
			if (InDemoMode)
				return new AlertActionResult("В демоверсии нельзя установить код на вход");
			return GoToFullscreen<PinSettingsViewModel>();
		}

		public IActionResult GoToBrowserSettings()
		{
			return GoToFullscreen<OpenInBrowserSettingsViewModel>();
		}

		public IActionResult GoToRegistration()
		{
			return DemoRegistrationBlockHelper.GoToRegistration();
		}

		public IActionResult GoToBonus()
		{
			return bonusBlocksManager.GetBonus();
		}

		public IActionResult GoToBonusTerms()
		{
			return bonusBlocksManager.GoToTerms();
		}

		/// <summary>
		/// Performs no loading; it keeps the token and completes synchronously with NoActionResult.
		/// </summary>
		public Task<IActionResult> LoadDataAsync(CancellationToken? cancellation)
		{
			cancellationToken = cancellation;
			return Task.FromResult((IActionResult)NoActionResult.Instance);
		}
		
		public bool GoToWebToDeleteAccount { get; set; }

		/// <summary>
		/// The flag is set before the web page opens, so a later AfterDeleteAccountIfNeed call
		/// knows a recheck is due.
		/// </summary>
		public IActionResult DeleteAccount()
		{
			GoToWebToDeleteAccount = true;
			return goToWebWithAuthHelper.GoToWeb("Settings/AccountDelete/AccountDelete", "name=AccountDelete", false);
		}

		/// <summary>
		/// Resets the flag first, so the check runs once per web visit. Inside a wait window it
		/// pulls from the server and reruns Init. An AuthenticationException sends the user to the
		/// prelogin screen with the history reset, and other errors go to the exceptions handler.
		/// FireAndForget means this method returns without waiting for the check.
		/// </summary>
		public void AfterDeleteAccountIfNeed()
		{
			if (GoToWebToDeleteAccount)
			{
				GoToWebToDeleteAccount = false;
				waitWindowHelper.Wait(async () =>
				{
					try
					{
						await server.Pull();
						Init();
					}
					catch (AuthenticationException)
					{
						screenNavigator.GoTo(PreloginScreenHelper.ModelType, historyAction: ScreenHistory.Reset, remainOverlays: true, hideAllNotFullscreenOverlays: true);
					}
					catch (Exception exception)
					{
						exceptionsHandler.Handle(exception);
					}
					return new NoActionResult();
				}, "Проверка состояния аккаунта").FireAndForget();
			}
		}
	}
}
