/*
 * Shows which extra factor besides the password guards browser sign-in and lets the user go back
 * to password only. Init reads the stored setting into authenticationFactor, and the description
 * and ShowDisableButton are recomputed from it on each read. DisablePushNotifications asks for
 * confirmation. DisableTwoFactorAuthentication then calls the server under a wait window and, on
 * success, sets the field to password only, so the bound properties change without a reload.
 */
using System;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Push
{
	public class OpenInBrowserSettingsViewModel : ElbaViewModel, IInitableModel
	{
		private readonly IDialogs dialogs;
		private readonly UserSettingsRepository userSettingsRepository;
		private readonly ExceptionsHandler exceptionsHandler;
		private readonly bool isAndroid;
		/// <summary>
		/// Null until Init finds stored settings; null means the data is not loaded.
		/// </summary>
		private MobileTwoFactorAuthenticationType? authenticationFactor;

		public override string Title => "Вход через браузер";

		public OpenInBrowserSettingsViewModel(
			IDialogs dialogs,
			UserSettingsRepository userSettingsRepository,
			ExceptionsHandler exceptionsHandler,
			ICurrentPlatformDetector currentPlatformDetector)
		{
			this.isAndroid = currentPlatformDetector.GetPlatform() == MobilePlatform.Android;
			this.dialogs = dialogs;
			this.userSettingsRepository = userSettingsRepository;
			this.exceptionsHandler = exceptionsHandler;
		}
		
		/// <summary>
		/// A null factor gives the not-loaded text, and an enum value outside the three handled
		/// ones throws ArgumentOutOfRangeException when the property is read. On Android the
		/// password-only text splits its sentences with a blank line, elsewhere with a space.
		/// </summary>
		public string PushNotificationFactorDescription =>
			this.authenticationFactor == null
				? "Данные не загружены" 
				: this.authenticationFactor switch
				{
					MobileTwoFactorAuthenticationType.NoDoubleAuthentication =>
						$"Сейчас у вас включён вход по паролю.{(this.isAndroid ? "\n\n" : " ")}Включить вход по паролю и\u00A0push-уведомлениям можно в Настройках Эльбы в браузере",
					MobileTwoFactorAuthenticationType.SmsAndPassword =>
						this.isAndroid
							? "Сейчас вы входите в Эльбу через браузер по паролю и\u00A0СМС.\n\nХотите входить только по паролю?"
							: "Чтобы входить в Эльбу через браузер только по паролю. Сейчас вы входите по паролю и СМС",
					MobileTwoFactorAuthenticationType.PushAndPassword =>
						this.isAndroid
							? "Сейчас вы входите в Эльбу через браузер по паролю и\u00A0push-уведомлению.\n\nХотите входить только по паролю?"
							: "Чтобы входить в Эльбу через браузер только по паролю. Сейчас вы входите по паролю и push-уведомлению",
					_ => throw new ArgumentOutOfRangeException()
				};
		
		/// <summary>
		/// True only for the two two-factor modes, so the button is hidden both for password-only
		/// and when nothing is loaded.
		/// </summary>
		public bool ShowDisableButton =>
			this.authenticationFactor != null
				&& (this.authenticationFactor == MobileTwoFactorAuthenticationType.PushAndPassword ||
					this.authenticationFactor == MobileTwoFactorAuthenticationType.SmsAndPassword);
		
		public Task<IActionResult> DisablePushNotifications()
		{
			// Without loaded data this asks the user to refresh instead of showing the dialog.
			if (this.authenticationFactor == null) 
				return Task.FromResult<IActionResult>(new AlertActionResult("Пожалуйста обновите данные"));
			
			// Stays empty for password-only, a case the hidden button normally keeps from reaching
			// here.
			var authenticationFactorByString = "";
			if (this.authenticationFactor == MobileTwoFactorAuthenticationType.SmsAndPassword) authenticationFactorByString = "СМС";
			else if (this.authenticationFactor == MobileTwoFactorAuthenticationType.PushAndPassword) authenticationFactorByString = "push-уведомлениям";

			// Confirmation alert in which only the main button goes on to the server call; the
			// hide button just dismisses it.
			return this.dialogs.NewAlert().SetData("Входить по\u00A0паролю?", $"Вход по {authenticationFactorByString} отключится.")
				.SetMainButton(new ButtonForAlert("Да, входить", async () =>
				{
					return await DisableTwoFactorAuthentication();
				}), true)
				.SetHideButton("Нет").ShowAsync();
			
		}

		private Task<IActionResult> DisableTwoFactorAuthentication()
		{
			return this.dialogs.NewWaitWindow().SetWaitText("Включение входа по паролю")
				.SetAction<IActionResult>(async () =>
				{
					try
					{
						await this.userSettingsRepository.DisableCurrentTwoFactorAuthentication();
					}
					catch (NetworkUnavailableException e)
					{
						return new AlertActionResult("Нет соединения с интернетом");
					}
					catch (Exception e)
					{
						// Other failures go to the shared handler and yield no further screen
						// action.
						exceptionsHandler.Handle(e);
						return NoActionResult.Instance;
					}
					// Updated only after the server call succeeds, so a failed attempt keeps the
					// old factor and the disable button.
					this.authenticationFactor = MobileTwoFactorAuthenticationType.NoDoubleAuthentication;
					return new AlertActionResult("Вход по паролю включён");
				}).ShowAsync();
		}

		public void Init()
		{
			this.authenticationFactor = this.userSettingsRepository.GetSettings()?.TwoFactorAuthenticationType;
		}
	}
}
