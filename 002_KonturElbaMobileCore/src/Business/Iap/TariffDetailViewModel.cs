/*
 * Screen model for one offer: Init copies the offer's name, feature lists and tariffs into
 * bindable properties, and a buy click runs the purchase flow for the chosen tariff. When the
 * organization's required requisites are missing, a modal for filling them opens first, and the
 * purchase runs only if that modal returns true. The purchase runs under a wait window: it tries
 * to activate a bonus, refuses when another account has an unfinished purchase, buys through the
 * IAP service, pulls data from the server and closes screens. A cancellation is only recorded in
 * analytics.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.DomainModel.Iap;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Business.Iap
{
	public class TariffDetailViewModel : ElbaViewModel, IInitableModel<TariffDetailViewModel.InitData>
	{
		public class InitData
		{
			public InitData(Offer offer)
			{
				Offer = offer;
			}

			public Offer Offer { get; private set; }
		}

		public TariffDetailViewModel(OrganizationRepository organizationRepository, IIapService iapService, IDialogs dialogs, ILog log,
			WaitWindowHelper waitWindowHelper, IScreenNavigator screenNavigator, IServer server, IUiThread uiThread, AnalyticsSender analyticsSender,
			NewOrganizationBonusHelper newOrganizationBonusHelper, IApplicationState applicationState, UIUpdatedMarker uIUpdatedMarker)
		{
			this.organizationRepository = organizationRepository;
			this.iapService = iapService;
			this.dialogs = dialogs;
			this.log = log;
			this.waitWindowHelper = waitWindowHelper;
			this.screenNavigator = screenNavigator;
			this.server = server;
			this.uiThread = uiThread;
			this.analyticsSender = analyticsSender;
			this.newOrganizationBonusHelper = newOrganizationBonusHelper;
			this.applicationState = applicationState;
			this.uIUpdatedMarker = uIUpdatedMarker;
		}

		public string Name { get; set; }

		public string ShortDescription { get; set; }
		
		public string[] Features { get; set; }
		
		public string[] OnlyWebFeatures { get; set; }

		public Tariff[] Tariffs { get; set; }

		public bool ShowOnlyWebBlock { get; set; }

		public void Init(InitData data)
		{
			Name = data.Offer.TariffName;
			ShortDescription = data.Offer.ShortDescription;
			ShowOnlyWebBlock = !data.Offer.OnlyWebFeatureDescriptionList.IsEmpty();
			OnlyWebFeatures = data.Offer.OnlyWebFeatureDescriptionList.EmptyIfNull().ToArray();
			Features = data.Offer.FeatureDescriptionList.EmptyIfNull().ToArray();
			Tariffs = data.Offer.Tariffs.EmptyIfNull().ToArray();
			// The analytics label uses the first tariff's level and falls back to the offer name
			// when there are no tariffs.
			analyticsSender.Send("Iap", "Переход к тарифу " + (Tariffs.FirstOrDefault()?.TariffLevel.ToString() ?? Name));
		}

		public async Task<IActionResult> BuyTariffClick(Tariff data)
		{
			analyticsSender.Send("Iap", $"Начало оплаты {data.TariffLevel} {data.TariffPeriod.GetFirstDeclaredName()}");
			var organization = organizationRepository.Get();
			// With requisites incomplete, the modal result is returned at once and the purchase is
			// deferred to its callback; any result other than boolean true drops the purchase.
			if (!IapRequisitesHelper.IsRequiredRequisitesFilled(organization))
			{
				return GoToModal<IapRequisitesFillmissingViewModel>(async result =>
				{
					if (result is bool isFilled && isFilled)
						await BuyTariff(data);
				});
			}

			// With requisites filled, the purchase runs inline and no navigation result is
			// returned.
			await BuyTariff(data);
			return NoActionResult.Instance;
		}

		private async Task BuyTariff(Tariff tariff)
		{
			await waitWindowHelper.Wait(async () =>
			{
				try
				{
					// The bonus is tried before any purchase check, and the UI is flagged as
					// needing an update even if the purchase is refused afterwards.
					await newOrganizationBonusHelper.TryActivateBonus();
					uIUpdatedMarker.SetNeedToUpdate();

					// A pending purchase from another abonent blocks this one; the alert names
					// that account's login, and the screen stays open.
					if (!iapService.IsAbonentAllowedToPurchase())
					{
						var abonentLogin = applicationState.IapApplicationState?.AbonentLogin;
						await dialogs.NewAlert().SetData($"Завершите оплату под\u00A0другим аккаунтом — {abonentLogin}",
							"На этом устройстве есть незавершённая оплата. Чтобы оплатить Эльбу:\n\n" + 
							"Выйдите из текущей учётной записи\n↓\n" +
							$"Войдите под {abonentLogin}\n↓\n" + 
							"Завершите оплату Эльбы")
							.ShowAsync();

						log.Error("In-App Purchase not completed, but abonent tried to make second one.");
						return NoActionResult.Instance;
					}

					await iapService.MakePurchase(tariff, Tariffs);

					analyticsSender.Send("Iap", $"Оплата завершена {tariff.TariffLevel} {tariff.TariffPeriod.GetFirstDeclaredName()}");

					//Синхронизация после совершения покупки обязательна, чтобы скачать чек в организации
					await server.Pull(null);

					uiThread.Invoke(() => screenNavigator.CloseCurrentAndPreviousScreens(1));
				}
				catch (OperationCanceledException)
				{
					// A cancellation only sends an analytics event: no alert is shown and the
					// screen is not closed.
					analyticsSender.Send("Iap", $"Оплата отменена пользователем {tariff.TariffLevel} {tariff.TariffPeriod.GetFirstDeclaredName()}");
				}
				catch (Exception error)
				{
					// Any other exception is logged and shown as a generic alert, and then the
					// screens close the same way as after a successful purchase.
					log.Error("In-App Purchase error", error);

					await dialogs.NewAlert().SetData("Что-то пошло не так", "Попробуйте позже ещё раз или обратитесь в поддержку")
						.ShowAsync();

					uiThread.Invoke(() => screenNavigator.CloseCurrentAndPreviousScreens(1));
				}

				return NoActionResult.Instance;
			}, "Оплата Эльбы");
		}

		private readonly OrganizationRepository organizationRepository;
		private readonly IIapService iapService;
		private readonly IDialogs dialogs;
		private readonly ILog log;
		private readonly WaitWindowHelper waitWindowHelper;
		private readonly IScreenNavigator screenNavigator;
		private readonly IServer server;
		private readonly IUiThread uiThread;
		private readonly AnalyticsSender analyticsSender;
		private readonly NewOrganizationBonusHelper newOrganizationBonusHelper;
		private readonly IApplicationState applicationState;
		private readonly UIUpdatedMarker uIUpdatedMarker;
	}
}
