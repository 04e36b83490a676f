// Stand-in for the app's backend server: organizations with their requisites and billing state.
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace StubServer
{
	/// <summary>
	/// An organization as the server keeps it. Billing starts unpaid; only the test-only call sets
	/// it paid.
	/// </summary>
	public class OrganizationRecord
	{
		public MobileOrganization Data { get; set; }
		public bool HasEmployees { get; set; }
		public bool Paid { get; set; }
		public MobileTariffLevel TariffLevel { get; set; }
		public string CurrentTariff { get; set; }
		public DateTime PaidTill { get; set; }

		public Guid Id => Data.Id;
	}

	public class Organizations
	{
		/// <summary>The tariff caption the app treats as free.</summary>
		public const string UnpaidTariff = "Не оплачен";

		private readonly Dictionary<Guid, OrganizationRecord> organizations = new Dictionary<Guid, OrganizationRecord>();
		private long revision;

		public OrganizationRecord Find(Guid id)
		{
			return organizations.TryGetValue(id, out var organization) ? organization : null;
		}

		/// <summary>
		/// A new organization of the given legal form with no requisites yet and an empty tax
		/// scheme.
		/// </summary>
		public OrganizationRecord Create(Account account, MobileLegalFormType legalForm)
		{
			var record = new OrganizationRecord
			{
				Data = new MobileOrganization
				{
					Id = Guid.NewGuid(),
					AbonentId = account.AbonentId,
					Created = DateTime.Now,
					Updated = DateTime.Now.Ticks,
					Revision = ++revision,
					LegalForm = legalForm,
					TaxScheme = new MobileTaxData()
				},
				Paid = false,
				TariffLevel = default(MobileTariffLevel),
				CurrentTariff = UnpaidTariff
			};
			organizations[record.Id] = record;
			account.OrganizationIds.Add(record.Id);
			return record;
		}

		/// <summary>
		/// Takes the requisites the app sent; the identity, owner and legal form stay as the server
		/// has them, and so does what only the web sets and the app does not send (the tax office,
		/// the region, the registration certificate, the closing date).
		/// </summary>
		public void SaveRequisites(OrganizationRecord record, MobileOrganization sent, bool hasEmployees)
		{
			var kept = record.Data;
			sent.Id = kept.Id;
			sent.AbonentId = kept.AbonentId;
			sent.Created = kept.Created;
			sent.Deleted = kept.Deleted;
			sent.LegalForm = kept.LegalForm;
			if (sent.TaxScheme == null)
				sent.TaxScheme = kept.TaxScheme;
			sent.IfnsCode = kept.IfnsCode;
			sent.RegionAssigned = kept.RegionAssigned;
			sent.IpCertificateOfStateRegistration = kept.IpCertificateOfStateRegistration;
			sent.ClosingDate = kept.ClosingDate;
			sent.Updated = DateTime.Now.Ticks;
			sent.Revision = ++revision;
			record.Data = sent;
			record.HasEmployees = hasEmployees;
		}

		/// <summary>
		/// Sets what the web fills and the app only reads (the address, OKVED, the tax office, the
		/// region, the registration certificate, the closing date), those given only; the app's next
		/// sync brings them.
		/// </summary>
		public void SetWebRequisites(OrganizationRecord record, MobileOrganization given)
		{
			var data = record.Data;
			data.AddressInfo = given.AddressInfo ?? data.AddressInfo;
			data.Okved = given.Okved ?? data.Okved;
			data.IfnsCode = given.IfnsCode ?? data.IfnsCode;
			data.RegionAssigned |= given.RegionAssigned;
			data.IpCertificateOfStateRegistration = given.IpCertificateOfStateRegistration ?? data.IpCertificateOfStateRegistration;
			data.ClosingDate = given.ClosingDate ?? data.ClosingDate;
			data.Updated = DateTime.Now.Ticks;
			data.Revision = ++revision;
		}

		public void SetBilling(OrganizationRecord record, bool paid, MobileTariffLevel tariffLevel, DateTime? paidTill, string tariffName)
		{
			record.Paid = paid;
			record.TariffLevel = paid ? tariffLevel : default(MobileTariffLevel);
			record.PaidTill = paid ? (paidTill ?? DateTime.Today.AddYears(1)) : default(DateTime);
			record.CurrentTariff = paid ? (string.IsNullOrEmpty(tariffName) ? tariffLevel.ToString() : tariffName) : UnpaidTariff;
		}

		public MobileOrganizationMini ToMini(OrganizationRecord record)
		{
			var data = record.Data;
			return new MobileOrganizationMini
			{
				Id = data.Id,
				AbonentId = data.AbonentId,
				Deleted = data.Deleted,
				Revision = data.Revision,
				Created = data.Created,
				Updated = data.Updated,
				LegalForm = data.LegalForm,
				Kpp = data.Kpp,
				OrganizationShortName = data.OrganizationShortName,
				OrganizationFullName = data.OrganizationFullName,
				Inn = data.Inn,
				Surname = data.Surname,
				Name = data.Name,
				Patronymic = data.Patronymic
			};
		}
	}
}
