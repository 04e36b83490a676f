// Stand-in for the app's backend server: own requisites (#125 lookup by INN in the registry).
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace StubServer
{
	public static class RequisitesApi
	{
		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			// The registry's requisites for the INN, as the caller's organization would take them (#125).
			routes["POST MobileFindOrganizationRequisites/FindOrganization"] = c =>
			{
				c.RequireAccount();
				return c.State.Registry.FindByInn(c.Query("inn")).Select(ToOrganization).ToArray();
			};
		}

		/// <summary>
		/// An entrepreneur's own name stands in Surname/Name/Patronymic; an organization's boss in the boss fields, with no
		/// id and no owner.
		/// </summary>
		public static MobileOrganization ToOrganization(RegistryOrganization x)
		{
			var ip = x.IsEntrepreneur;
			return new MobileOrganization
			{
				LegalForm = ip ? MobileLegalFormType.IP : MobileLegalFormType.UL,
				OrganizationFullName = x.FullName,
				OrganizationShortName = x.ShortName,
				Inn = x.Inn,
				Kpp = ip ? null : x.Kpp,
				Ogrn = x.Ogrn,
				Okpo = x.Okpo,
				Okved = x.Okved,
				Phone = x.Phone,
				BusinessAddress = x.Address,
				RegistrationDate = x.RegistrationDate,
				Surname = ip ? x.BossSurname : null,
				Name = ip ? x.BossName : null,
				Patronymic = ip ? x.BossPatronymic : null,
				BossSurname = ip ? null : x.BossSurname,
				BossName = ip ? null : x.BossName,
				BossPatronymic = ip ? null : x.BossPatronymic,
				PostOfTheBoss = ip ? null : x.BossPost
			};
		}
	}
}
