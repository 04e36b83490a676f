/*
 * Extension queries over an organization's tax data, legal form and name, plus display-name
 * formatting. The tax checks treat a null TaxData as no regime set, so they return false instead
 * of throwing. FormatName and HaveName follow the same order: short name, then full name, then a
 * name assembled from surname, name and patronymic for Ip. Ul gets a placeholder, and other legal
 * forms throw.
 */
using System;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
	public static class OrganizationHelpers
	{
		/// <summary>
		/// The null-conditional guards against a missing AddressInfo, and a location whose name is
		/// empty still counts as unassigned.
		/// </summary>
		public static bool AddressIsAssigned(this Organization organization)
		{
			// ReSharper disable once SimplifyConditionalTernaryExpression
			return organization.AddressInfo?.LocationInfo != null && StringHelpers.IsFilled(organization.AddressInfo.LocationInfo.Name) ? true : false;
		}

		public static bool HaveAnyTaxData(this Organization organization)
		{
			if (organization.TaxData == null) return false;
			return organization.TaxData.Usn6 || organization.TaxData.Usn15 || organization.TaxData.Envd || organization.TaxData.Patent;
		}

		public static bool IsUsnWithPatent(this Organization organization)
		{
			if (organization.TaxData != null)
			{
				if (organization.TaxData.Usn15 || organization.TaxData.Usn6)
				{
					// A patent counts here only together with the Usn15 or Usn6 flag, so a patent
					// alone returns false.
					return organization.TaxData.Patent;
				}
			}

			return false;
		}

		public static bool IsEnvd(this Organization organization)
		{
			return organization.TaxData != null && organization.TaxData.Envd;
		}

		public static bool IsUsn(this Organization organization)
		{
			return organization.TaxData != null && (organization.TaxData.Usn15 || organization.TaxData.Usn6);
		}

		public static bool IsUsn15(this Organization organization)
		{
			return organization.TaxData != null && organization.TaxData.Usn15;
		}

		public static void UpdateTaxData(this Organization organization, Action<MobileTaxData> updateAction)
		{
			// Reads TaxData into a local, lets the action change it, then writes it back, so the
			// update reaches the organization even if the property hands out a copy.
			var taxData = organization.TaxData;
			updateAction(taxData);
			organization.TaxData = taxData;
		}

		public static bool IsPatent(this Organization organization)
		{
			return organization.TaxData != null && organization.TaxData.Patent;
		}

		public static bool IsUl(this Organization organization)
		{
			return organization.LegalForm == MobileLegalFormType.Ul;
		}

		public static bool IsIp(this Organization organization)
		{
			return organization.LegalForm == MobileLegalFormType.Ip;
		}

		

		public static string GetOgrnTitle(this Organization organization)
		{
			if (IsIp(organization)) return "ОГРНИП";
			return "ОГРН";
		}

		public static string FormatName(this Organization organization)
		{
			if (organization == null) return "";
			if (!string.IsNullOrEmpty(organization.OrganizationShortName)) return organization.OrganizationShortName;
			if (!string.IsNullOrEmpty(organization.OrganizationFullName)) return organization.OrganizationFullName;

			switch (organization.LegalForm)
			{
				case MobileLegalFormType.Ip:
					// Empty parts are skipped, and TrimSafe drops the leading space left by a
					// missing surname. For example, Surname null and Name "Иван" give "ИП Иван".
					var shortName = (organization.Surname + (!string.IsNullOrEmpty(organization.Name) ? " " + organization.Name : "") + (!string.IsNullOrEmpty(organization.Patronymic) ? " " + organization.Patronymic : "")).TrimSafe();
					if (string.IsNullOrEmpty(shortName)) return "ИП (без названия)";
					return "ИП " + shortName;
				case MobileLegalFormType.Ul:
					return "(без названия)";
				default:
					// Any legal form other than Ip and Ul throws, so adding a form needs a case
					// here and in HaveName.
					throw new ArgumentOutOfRangeException(nameof(organization.LegalForm));
			}
		}

		public static bool FullFioIsFilled(this Organization organization)
		{
			return organization.Name.IsFilled() && organization.Surname.IsFilled() && organization.Patronymic.IsFilled();
		}

		public static bool HaveName(this Organization organization)
		{
			if (!string.IsNullOrEmpty(organization.OrganizationShortName)) return true;
			if (!string.IsNullOrEmpty(organization.OrganizationFullName)) return true;
			switch (organization.LegalForm)
			{
				case MobileLegalFormType.Ip:
					return !string.IsNullOrEmpty((organization.Surname + (!string.IsNullOrEmpty(organization.Name) ? " " + organization.Name : "") + (!string.IsNullOrEmpty(organization.Patronymic) ? " " + organization.Patronymic : "")).TrimSafe());
				case MobileLegalFormType.Ul:
					// Ul reports true even without any names, although FormatName then shows only
					// a placeholder.
					return true;
				default:
					throw new ArgumentOutOfRangeException(nameof(organization.LegalForm));
			}
		}

		public static string FormatName(this OrganizationMini organization)
		{
			if (!string.IsNullOrEmpty(organization.OrganizationShortName))
				return organization.OrganizationShortName;
			if (!string.IsNullOrEmpty(organization.OrganizationFullName))
				return organization.OrganizationFullName;
			// Builds the name the same way as the Organization overload, but has no legal-form
			// switch, so no form throws.
			var name = (organization.Surname + (!string.IsNullOrEmpty(organization.Name) ? " " + organization.Name : "") + (!string.IsNullOrEmpty(organization.Patronymic) ? " " + organization.Patronymic : "")).TrimSafe();
			if (string.IsNullOrEmpty(name))
			{
				name = "(без названия)";
			}
			// Every non-Ip form gets the bare name, and an Ip with no name parts becomes "ИП (без
			// названия)".
			if (organization.LegalForm != MobileLegalFormType.Ip)
			{
				return name;
			}
			return "ИП " + name;
		}
	}
}
