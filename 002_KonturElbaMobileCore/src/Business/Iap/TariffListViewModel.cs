/*
 * Builds the tariff list screen: each offer becomes a list item with a joined price text and an
 * enabled flag, and tapping an item pushes the detail screen for that offer. The enabled flag
 * comes from a delegate that the list model supplies, which reads the organization loaded in Init.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.DomainModel.Iap;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Business.Iap
{
	/// <summary>
	/// Wraps one offer; name and description read through to the offer, while the price text and
	/// enabled flag are computed once at construction.
	/// </summary>
	public class TariffListtemViewData
	{
		private readonly Offer offer;

		public string Name => offer.TariffName;

		public string Description => offer.ShortDescription;

		public string PriceText { get; private set; }

		public bool IsEnabled { get; set; }

		public TariffListtemViewData(Offer offer, System.Func<IEnumerable<Tariff>, bool> isEnabledDelegate)
		{
			this.offer = offer;
			IsEnabled = isEnabledDelegate(offer.Tariffs);

			var priceStrings = offer.Tariffs.Select(x => x.ToShortPriceString());
			// For example, tariffs whose short price strings are X and Y give "X / Y".
			PriceText = string.Join(" / ", priceStrings);
		}

		public TariffDetailViewModel.InitData ToTariffDetailInitData()
		{
			return new TariffDetailViewModel.InitData(offer);
		}
	}

	public class TariffListViewModel : ElbaViewModel, IInitableModel<TariffListViewModel.InitData>
	{
		public TariffListViewModel(OrganizationRepository organizationRepository, AnalyticsSender analyticsSender)
		{
			this.organizationRepository = organizationRepository;
			this.analyticsSender = analyticsSender;
		}

		public TariffListtemViewData[] Offers { get; set; }

		public override string Title => "Тарифы";

		public IActionResult TariffClick(TariffListtemViewData data)
		{
			return GoToFullscreen<TariffDetailViewModel, TariffDetailViewModel.InitData>(
				data.ToTariffDetailInitData(),
				ScreenHistory.Push);
		}

		public void Init(InitData data)
		{
			// Must be set before Offers is built, because each item's constructor calls
			// CheckTariffEnabled, which reads this field.
			organization = organizationRepository.Get();
			Offers = data.Offers.Select(x => new TariffListtemViewData(x, CheckTariffEnabled)).ToArray();
			analyticsSender.Send("Iap", "Переход к списку тарифов");
		}

		private bool CheckTariffEnabled(IEnumerable<Tariff> tariffs)
		{
			//Ставить тариф ИП на подключение нельзя, поэтому выставляем ИП-тариф на сайте
			if (organization?.LegalForm == MobileLegalFormType.Ip && tariffs.Any(x => x.TariffLevel == MobileTariffLevel.Protect))
				return false;

			// Every other case is enabled, including a null organization, because the
			// null-conditional comparison is then false.
			return true;
		}

		public class InitData
		{
			public InitData(Offer[] offers)
			{
				Offers = offers;
			}

			public Offer[] Offers { get; set; }
		}

		private readonly OrganizationRepository organizationRepository;
		private readonly AnalyticsSender analyticsSender;
		private Organization organization;
	}
}
