/*
 * Gates entry behind a PIN code screen. Each submitted code is checked against
 * PinCodeSettingsStore. A correct one leaves the screen toward a target taken from the forced data
 * or the init data. Wrong ones update ChangableTitle and fire OnError, and the fifth failure logs
 * the user out. ForceData and CurrentScreenHack are static and shared by every instance, and Init
 * resets both, so a forced target applies only if it is assigned after Init. Init must run before
 * ClosePinCodeScreen or CloseScreen, because both read data.
 */
using System;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;


namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
	public class PinCodeEnterViewModel : ElbaViewModel, IInitableModel<PinCodeEnterViewModel.InitData>
	{
		public class InitData
		{
			public bool AlreadyLogined { get; set; }
			public Type NextScreenType { get; set; }
			public Object NextScreenData { get; set; }
			public Type NextScreenTab { get; set; }
            public Type CurrentScreen { get; set; }
		}

        public override bool CanPinCoded
        {
            get { return false; }
        }

		/// <summary>
		/// Invoked after each wrong code, once ChangableTitle has been updated for that attempt.
		/// </summary>
		public Action OnError;

		private readonly PinCodeSettingsStore pinCodeSettingsStore;
		private readonly Session session;
		private readonly IPinCodeService pinCodeService;
		public string ChangableTitle { get; set; } = "Введите код";
		/// <summary>
		/// Static, so it is shared by all instances. Init replaces it with an empty InitData, so
		/// its targets stay null unless assigned afterwards.
		/// </summary>
		public static InitData ForceData { get; set; }
		public bool EnteringComplete { get; set; }
		private InitData data;

		/// <summary>
		/// Counts every submitted code, correct or not, and is never reset within an instance; 5 is
		/// the number of attempts allowed before logout.
		/// </summary>
		private int enterCounter = 0;
	    private readonly DemoLoginService demoLoginService;
	    private readonly IPushNotificationService pushNotificationService;
	    private readonly PreloginScreenHelper preloginScreenHelper;
	    private readonly IScreenNavigator screenNavigator;
	    private readonly IInstallationHistory installationHistory;

	    public PinCodeEnterViewModel(
			PinCodeSettingsStore pinCodeSettingsStore,
			Session session,
			IPinCodeService pinCodeService, 
			DemoLoginService demoLoginService, 
			IPushNotificationService pushNotificationService,
			PreloginScreenHelper preloginScreenHelper, 
			IScreenNavigator screenNavigator, 
			IInstallationHistory installationHistory)
		{
			this.pinCodeSettingsStore = pinCodeSettingsStore;
			this.session = session;
			this.pinCodeService = pinCodeService;
		    this.demoLoginService = demoLoginService;
		    this.pushNotificationService = pushNotificationService;
		    this.preloginScreenHelper = preloginScreenHelper;
		    this.screenNavigator = screenNavigator;
		    this.installationHistory = installationHistory;
		}

		public void Init(InitData initData)
		{
			ForceData = new InitData();
			// A null argument becomes an empty InitData, so later reads of data need no null
			// checks: every target is null and AlreadyLogined is false.
			data = initData ?? new InitData();
            CurrentScreenHack = null;
		}

        /// <summary>
        /// Static like ForceData. When the forced target equals this type, ClosePinCodeScreen skips
        /// it and uses the per-instance data instead.
        /// </summary>
        public static Type CurrentScreenHack { get; set; }

		public IActionResult ShowFingerprint()
		{
			pinCodeService.ShowFingerprintIfNeed();
			return NoActionResult.Instance;
		}

		/// <summary>
		/// Precedence runs as follows: the forced target, then data.NextScreenType, then an
		/// optional tab switch. After the tab switch comes either a fullscreen reset to the main
		/// tabbed page when not already logged in, or a plain close. The tab switch is done
		/// directly through the navigator, so it combines with whichever result follows it.
		/// </summary>
		public IActionResult ClosePinCodeScreen()
		{
			if(ForceData.NextScreenType != null && ForceData.NextScreenType != CurrentScreenHack)
			{
				return new GoToActionResult(ForceData.NextScreenType, ScreenHistory.SkipMyself, ForceData.NextScreenData);
			}
			if(data.NextScreenType != null)
			{
				return new GoToActionResult(data.NextScreenType, ScreenHistory.SkipMyself, data.NextScreenData);
			}
		    if (data.NextScreenTab != null)
		    {
		        screenNavigator.GoToTab(data.NextScreenTab);
		    }
		    if (!data.AlreadyLogined)
		    {
		        return new GoToFullscreenActionResult(typeof(MainPageTabbedModel), ScreenHistory.Reset, null);    
		    }
			return new CloseScreenActionResult();
		}

		/// <summary>
		/// Trace of wrong codes: the first sets the "wrong code" title. The second gives errorsLeft
		/// 3, the third 2 and the fourth 1, each returning no action. The fifth computes errorsLeft
		/// 0, sets the title, fires OnError and then logs out. A correct code on any attempt before
		/// the fifth sets EnteringComplete and delegates to ClosePinCodeScreen.
		/// </summary>
		public IActionResult PinCodeEntered(string pinCode)
		{
			enterCounter++;
			if(pinCodeSettingsStore.IsValidCode(pinCode))
			{
				EnteringComplete = true;
				return ClosePinCodeScreen();
			}

			if(enterCounter >= 2)
			{
				// The remaining count is derived from the fixed limit of 5, so it must stay in
				// step with the check below.
				int errorsLeft = 5 - enterCounter;
				ChangableTitle = String.Format(
						"{0} {1} {2}",
						StringHelpers.Plural(errorsLeft, "Осталась", "Осталось"),
						errorsLeft,
						StringHelpers.Plural(errorsLeft, "попытка", "попытки", "попыток"));
				OnError?.Invoke();
			}
			else
			{
				ChangableTitle = "Неправильный код";
				OnError?.Invoke();
			}
			// The title and OnError are applied before this check, so the fifth failure still
			// updates the title before logout.
			if(enterCounter < 5)
			{
			    return new NoActionResult();
			}
			return Logout();
		}

		/// <summary>
		/// Tears down the login. It leaves demo mode if active, resets the push token, ends the
		/// session, hides the PIN screen and turns the PIN off. It then flags that a new PIN must
		/// be set at the next login and resets navigation to the prelogin screen.
		/// </summary>
		private IActionResult Logout()
		{
		    demoLoginService.ExitFromDemoIfNeed();
		    pushNotificationService.ResetTokenWithoutCommand();

			session.End();
			pinCodeService.HidePinCodeIfNeed();
			pinCodeSettingsStore.TurnOff();

		    installationHistory.RequirePinCodeSetOnNextLogin = true;

			return preloginScreenHelper.GoToFullscreeenAndReset();
		}

		/// <summary>
		/// Hides the PIN screen before pushing the recovery screen, which asks for the account
		/// credentials instead of the code.
		/// </summary>
		public IActionResult ResetPinCode()
		{
			pinCodeService.HidePinCodeIfNeed();
			return GoTo<PinCodeRecoveryViewModel>(ScreenHistory.Push);
		}

		/// <summary>
		/// Unlike ClosePinCodeScreen, this ignores ForceData and NextScreenTab, and checks
		/// AlreadyLogined before falling back to a reset to the main tabbed page.
		/// </summary>
		public IActionResult CloseScreen()
		{
			if(data.NextScreenType != null)
			{
				return new GoToActionResult(data.NextScreenType, ScreenHistory.SkipMyself, data.NextScreenData);
			}
			if(data.AlreadyLogined)
			{
				return new CloseScreenActionResult();
			}
			return new GoToFullscreenActionResult(typeof(MainPageTabbedModel), ScreenHistory.Reset, null);
		}
	}
}
