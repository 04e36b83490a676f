/*
 * Checks and normalizes the organization requisites needed before an in-app purchase: one method
 * decides whether the required fields are filled for the organization's legal form, and the other
 * trims those fields in place.
 */
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.Iap
{
	public static class IapRequisitesHelper
	{
		public static bool IsRequiredRequisitesFilled(Organization organization)
		{
			// An unfilled Inn fails the check for every legal form.
			if (!organization.Inn.IsFilled())
				return false;

			if (organization.LegalForm == MobileLegalFormType.Ul)
				return organization.Name.IsFilled() && organization.Surname.IsFilled();

			if (organization.LegalForm == MobileLegalFormType.Ip)
				return organization.Kpp.IsFilled();

			// Any legal form other than Ul and Ip counts as not filled.
			return false;
		}

		public static void TrimRequieredOrganizationFields(Organization organization)
		{
			organization.OrganizationFullName = organization.OrganizationFullName.TrimTextField();
			organization.Surname = organization.Surname.TrimTextField();
			organization.Name = organization.Name.TrimTextField();
			organization.Patronymic = organization.Patronymic.TrimTextField();
			organization.Inn = organization.Inn.TrimTextField();
			organization.Kpp = organization.Kpp.TrimTextField();
		}
	}
}
