// Stand-in for the registry of organizations the server looks requisites up in (by INN).
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;

namespace StubServer
{
	/// <summary>
	/// An organization or an individual entrepreneur as the registry knows it. A 12-digit INN is an
	/// entrepreneur's: the boss's name is then the entrepreneur's own, and there is no KPP.
	/// </summary>
	public class RegistryOrganization
	{
		public string Inn { get; set; }
		public string Kpp { get; set; }
		public string Ogrn { get; set; }
		public string Okpo { get; set; }
		public string Okved { get; set; }
		public string FullName { get; set; }
		public string ShortName { get; set; }
		public string Address { get; set; }
		public string Phone { get; set; }
		public string BossPost { get; set; }
		public string BossSurname { get; set; }
		public string BossName { get; set; }
		public string BossPatronymic { get; set; }
		public DateTime? RegistrationDate { get; set; }

		public bool IsEntrepreneur => (Inn ?? "").Trim().Length == 12;

		public string BossFullName => string.Join(" ", new[] { BossSurname, BossName, BossPatronymic }.Where(x => !string.IsNullOrWhiteSpace(x)));

		/// <summary>The requisites as a contractor not saved yet (no id): what a lookup by INN offers the app.</summary>
		public MobileContractor ToContractor()
		{
			return new MobileContractor
			{
				Name = FullName,
				ShortName = ShortName,
				Inn = Inn,
				Kpp = IsEntrepreneur ? null : Kpp,
				Ogrn = Ogrn,
				Okpo = Okpo,
				Address = Address,
				PostAddress = Address,
				EqualAddresses = true,
				Phone = Phone,
				RepresentativePost = IsEntrepreneur ? null : BossPost,
				RepresentativeName = IsEntrepreneur ? null : BossFullName,
				Comments = new MobileContractorComment[0],
				// An organization's boss is its first contact.
				Contacts = IsEntrepreneur || BossFullName.Length == 0
					? new MobileContractorContact[0]
					: new[] { new MobileContractorContact { Id = Guid.NewGuid(), Name = BossFullName, RepresentativePost = BossPost } }
			};
		}
	}

	/// <summary>
	/// The registry: organizations by INN, made by the test-only call. Several may share an INN
	/// (branches of one company differ by KPP).
	/// </summary>
	public class Registry
	{
		private readonly List<RegistryOrganization> organizations = new List<RegistryOrganization>();

		public IReadOnlyList<RegistryOrganization> All => organizations;

		public void Add(RegistryOrganization organization)
		{
			if (string.IsNullOrWhiteSpace(organization?.Inn))
				throw new ApiException(400, null, "a registry organization needs an INN");
			organization.Inn = organization.Inn.Trim();
			organizations.Add(organization);
		}

		public RegistryOrganization[] FindByInn(string inn)
		{
			inn = (inn ?? "").Trim();
			return inn.Length == 0 ? new RegistryOrganization[0] : organizations.Where(x => x.Inn == inn).ToArray();
		}
	}

	public partial class ServerState
	{
		public Registry Registry { get; } = new Registry();
	}

	public sealed partial class BackendServer
	{
		/// <summary>Adds an organization (or an entrepreneur) to the registry that lookups by INN read.</summary>
		public void AddToRegistry(RegistryOrganization organization)
		{
			lock (State)
				State.Registry.Add(organization);
		}

		public RegistryOrganization[] GetRegistry()
		{
			lock (State)
				return State.Registry.All.ToArray();
		}

		/// <summary>GET /stub/registry lists it, GET /stub/registry/{inn} the organizations of that INN; POST /stub/registry with a RegistryOrganization as JSON adds one.</summary>
		private object RegistryAdmin(string method, string[] segments, Call call)
		{
			if (segments.Length == 1 && method == "GET")
				return GetRegistry();
			if (segments.Length == 2 && method == "GET")
				lock (State)
					return State.Registry.FindByInn(segments[1]);
			if (segments.Length == 1 && method == "POST")
			{
				AddToRegistry(call.Body<RegistryOrganization>());
				return null;
			}
			throw new ApiException(404, null);
		}
	}
}
