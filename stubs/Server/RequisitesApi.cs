// Stand-in for the app's backend server: own requisites (lookup by INN in the registry).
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
			// The registry's requisites for the INN, as the caller's organization would take them.
			routes["POST MobileFindOrganizationRequisites/FindOrganization"] = c =>
			{
				c.RequireAccount();
				return c.State.Registry.FindByInn(c.Query("inn")).Select(ToOrganization).ToArray();
			};
			// The code of the organization's public requisites card; the app puts it after {server}/card/.
			routes["GET MobileEditOrganization/GetRequisitesLink"] = c =>
			{
				var links = c.State.RequisitesLinks;
				var id = c.Organization().Id;
				if (!links.TryGetValue(id, out var code))
					links[id] = code = Guid.NewGuid().ToString("N").Substring(0, 12);
				return code;
			};
		}

		/// <summary>
		/// An entrepreneur's own name stands in Surname/Name/Patronymic (an entrepreneur has no organization name); an
		/// organization's boss in the boss fields, with no id and no owner.
		/// </summary>
		public static MobileOrganization ToOrganization(RegistryOrganization x)
		{
			var ip = x.IsEntrepreneur;
			return new MobileOrganization
			{
				LegalForm = ip ? MobileLegalFormType.IP : MobileLegalFormType.UL,
				OrganizationFullName = ip ? null : x.FullName,
				OrganizationShortName = ip ? null : x.ShortName,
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

	public partial class ServerState
	{
		/// <summary>The code of each organization's requisites card, made when it is first asked for.</summary>
		public Dictionary<Guid, string> RequisitesLinks { get; } = new Dictionary<Guid, string>();
	}
}
