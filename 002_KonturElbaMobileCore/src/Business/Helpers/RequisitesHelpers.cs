/*
 * Helpers for organization requisites: merging server data into a local organization, opening the
 * requisites page of the web version, building USN rate hints, and supplying data for a USN type
 * picker. The navigation methods choose between an absolute server URL for older Android clients
 * and a link built by ElbaWebLinkHelper.
 */
using System;
using System.Linq;
using System.Text;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
	public static class RequisitesHelpers
	{
		public static Organization Merge(Organization organization, MobileOrganization result)
		{
			// Overwrites the listed fields on the given instance in place and returns that same
			// instance. Fields not listed, such as LegalForm and TaxData, keep their local values.
			organization.OrganizationShortName = result.OrganizationShortName;
			organization.OrganizationFullName = result.OrganizationFullName;
			organization.Inn = result.Inn;
			organization.Kpp = result.Kpp;
			organization.Ogrn = result.Ogrn;
			organization.Surname = result.Surname;
			organization.Name = result.Name;
			organization.Patronymic = result.Patronymic;
			organization.BusinessAddress = result.BusinessAddress;
			organization.BossSurname = result.BossSurname;
			organization.BossName = result.BossName;
			organization.BossPatronymic = result.BossPatronymic;
			organization.Okpo = result.Okpo;
			organization.PostOfTheBoss = result.PostOfTheBoss;
			organization.RegistrationDate = result.RegistrationDate;
			organization.Okved = result.Okved;
			organization.AddressInfo = result.AddressInfo;
			// Locks the registration date only for Ul, and only when its text form is filled.
			organization.RegistrationDateLocked = (result.RegistrationDate.ToString().IsFilled() && result.LegalForm == MobileLegalFormType.Ul);

			return organization;
		}

		

		// Page requisites
		public static IActionResult GoToConfigurationOfRequisites(ElbaWebLinkHelper elbaWebLinkHelper, IDeviceInfo deviceInfo, ElbaEndpoint elbaEndpoint, string urlAdditionalConfig = "")
		{
			if (deviceInfo.IsOldUrlAndroid())
			{
				// Example with the bank-accounts fragment: the base URL followed by
				// "/Requisites/Requisites#RequisitesBankAccounts".
				var url = elbaEndpoint.GetBaseServerUrl() + "/Requisites/Requisites" + urlAdditionalConfig.EmptyIfNull();
				return new GoToUrlActionResult(url);
			}
			else
			{
				// The link is passed as a lambda, so it is built only when the action result calls
				// it, not here.
				return new GoToUrlActionResult(() => elbaWebLinkHelper.Get("name=Requisites" + urlAdditionalConfig.EmptyIfNull()));
			}
		}

		public static IActionResult GoToConfigurationOfBankAccounts(ElbaWebLinkHelper elbaWebLinkHelper, IDeviceInfo deviceInfo, ElbaEndpoint elbaEndpoint)
		{
			// The fragment is appended to both URL forms and selects the bank accounts section of
			// the same page.
			return GoToConfigurationOfRequisites(elbaWebLinkHelper, deviceInfo, elbaEndpoint, "#RequisitesBankAccounts");
		}

		public static string UsnRateCommentTextAndroid(this Organization organization, RegionUsnData usnRegionData, MobileTaxData taxData)
		{
			// Without a region the rate cannot be known, so a prompt to set the legal address is
			// returned instead.
			if (organization.RegionAssigned == false)
			{
				return new StringBuilder("Чтобы cтавка налога определилась автоматически,<\\br>")
				.Append("вам нужно указать юридический адрес <a href=#>в веб-версии Эльбы</a>.")
				.ToString();
			}

			// When the region allows tax holidays, a note and a help link are appended after the
			// text that UsnRateCommentText builds.
			if (usnRegionData.IsTaxHolidaysAreAllowed)
			{
				return new StringBuilder(UsnRateCommentText(organization, usnRegionData, taxData))
					.Append("<\\br><\\br>")
					.Append("Новые ИП могут указать ставку 0%<\\br>")
					.Append("и не платить налог два календарных года.")
					.Append("<\\br><\\br>")
					.Append("<a href=\"https://reference.example/enquiry/198\">Узнайте в нашей справочной</a>, подходите<\\br>")
					.Append("ли вы под условия налоговых каникул.")
					.ToString();
			}

			return UsnRateCommentText(organization, usnRegionData, taxData);
		}

		public static string UsnRateCommentText(this Organization organization, RegionUsnData usnRegionData, MobileTaxData taxData)
		{
			if (organization.RegionAssigned == false)
			{
				return "Чтобы cтавка налога определилась автоматически, вам нужно указать юридический адрес в веб-версии Эльбы.";
			}

			// Usn15 with a rate of 6 suggests a wrong USN type, so a hint replaces the rate text.
			if (taxData.Usn15 && taxData.UsnTaxRate== 6)
			{
				return "Проверьте, что вы верно выбрали вид УСН. Возможно, у вас «Только доходы»";
			}

			// Usn15 looks up the WithExpences rate, and every other case looks up the Profit rate.
			return $"Общая ставка для вашего региона {usnRegionData.GetRate((taxData.Usn15 ? UsnType.WithExpences : UsnType.Profit))}%";
		}

		public static ComboboxViewModelInputData<UsnType?> GetUsnComboboxData(UsnType? usnType)
		{
			var data = new ComboboxViewModelInputData<UsnType?>
			{
				Title = "Система налогообложения",
				Items = Enum.GetValues(typeof(UsnType)).Cast<UsnType?>().Distinct().WrapToComboboxDataWrapDictionary(usnType),

			};
			return data;
		}
	}
}
