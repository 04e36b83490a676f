// Stand-in for the app's backend server: the contractor endpoints (registry lookup, bank directory, contractor delete, registry check link, reconciliation acts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reconciliation;

namespace StubServer
{
	public static class ContractorsApi
	{
		/// <summary>Row types of a reconciliation act: the contracts' enum names none, so these are the server's own values.</summary>
		public const MobileReconciliationActItemType DocumentRow = 0, PaymentRow = (MobileReconciliationActItemType)1;

		/// <summary>Documents that hand goods or services over: ours to the contractor, and the contractor's to us.</summary>
		private static readonly MobileDocumentType[] Outgoing = { MobileDocumentType.Act, MobileDocumentType.DeliveryNote, MobileDocumentType.SimplifiedDocument };
		private static readonly MobileDocumentType[] Incoming = { MobileDocumentType.IncomingAct, MobileDocumentType.IncomingDeliveryNote, MobileDocumentType.IncomingSimplifiedDocument };

		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			void Get(string path, Func<Call, object> handler) => routes["GET " + path] = handler;
			void Post(string path, Func<Call, object> handler) => routes["POST " + path] = handler;

			// The registry's requisites for the INN, as contractors not saved yet.
			Post("MobileFindOrganizationRequisites/FindContractor", c =>
			{
				c.RequireAccount();
				return c.State.Registry.FindByInn(c.Query("inn")).Select(x => x.ToContractor()).ToArray();
			});
			// The bank directory by BIK or name.
			Post("MobileReference/FindBankAccounts", c =>
			{
				c.RequireAccount();
				return c.State.Banks.Find(c.Query("pattern"));
			});
			Get("MobileEditContractor/GetFocusUrl", GetRegistryUrl);
			Post("MobileReconciliationAct/Calculate", Calculate);
			Post("MobileReconciliationAct/Save", SaveAct);
		}

		/// <summary>
		/// Deletes the contractor; false, and the contractor stays, while a document or a payment
		/// that is not deleted names it.
		/// </summary>
		public static object Delete(Call c)
		{
			var organizationId = c.Organization().Id;
			var id = c.QueryGuid("id");
			var entities = c.State.Entities;
			var linked = entities.Documents.All(organizationId).Any(x => !x.Deleted && (x.ContractorId == id || x.ConsigneeId == id || x.PrincipalId == id))
				|| entities.KdrLines.All(organizationId).Any(x => !x.Deleted && x.ContractorId == id);
			if (linked)
				return false;
			entities.Contractors.Delete(organizationId, id);
			return true;
		}

		/// <summary>
		/// The link to the registry's page of the contractor's INN, for the Business tariff and
		/// above only.
		/// </summary>
		private static object GetRegistryUrl(Call c)
		{
			var organization = c.Organization();
			if (!organization.Paid || organization.TariffLevel < MobileTariffLevel.Business)
				throw new ApiException(400, "Оплатите тариф «Бизнес» или «Премиум», чтобы проверить контрагента.");
			var contractor = c.State.Entities.Contractors.Find(organization.Id, c.QueryGuid("id"));
			if (contractor == null || contractor.Deleted)
				throw new ApiException(404, null);
			return c.BaseUrl + BackendServer.AdminPrefix + "registry/" + Uri.EscapeDataString(contractor.Inn ?? "");
		}

		/// <summary>
		/// The act's rows for the period: the contractor's documents that hand something over and
		/// its payments, dated within the period; the sums before it make the opening balance.
		/// </summary>
		private static object Calculate(Call c)
		{
			var organizationId = c.Organization().Id;
			var input = c.Body<MobileReconciliationControllerInputData>();
			var start = input.Period.StartDate.Date;
			var end = input.Period.EndDate.Date;
			if (start > end)
				throw new ApiException(400, "Начало периода сверки позже его конца");
			var rows = Rows(c.State.Entities, organizationId, RequireContractor(c, organizationId, input.ContractorId).Id);
			var before = rows.Where(x => x.Date < start).ToArray();
			return new MobileReconciliationCalculatedData
			{
				Items = rows.Where(x => x.Date >= start && x.Date <= end).OrderBy(x => x.Date).ToArray(),
				InitialSumByContractor = 0,
				Sum = new MobileReconciliationActInitialSum
				{
					DocumentsIncome = Total(before, DocumentRow, x => x.Income),
					DocumentsOutcome = Total(before, DocumentRow, x => x.Outcome),
					PaymentsIncome = Total(before, PaymentRow, x => x.Income),
					PaymentsOutcome = Total(before, PaymentRow, x => x.Outcome)
				}
			};
		}

		/// <summary>
		/// Saves the act with its closing balance: the app gets it back by MobileGetUpdates, and
		/// the print calls render it.
		/// </summary>
		private static object SaveAct(Call c)
		{
			var organizationId = c.Organization().Id;
			var data = c.Body<MobileReconciliationSaveData>();
			var items = data.Items ?? new MobileReconciliationActItem[0];
			var act = new MobileReconciliationAct
			{
				Id = Guid.NewGuid(),
				OrganizationId = organizationId,
				ContractorId = RequireContractor(c, organizationId, data.ContractorId).Id,
				StartDate = data.Period.StartDate,
				EndDate = data.Period.EndDate,
				TotalSum = data.InitialSum + items.Sum(x => x.Income ?? 0) - items.Sum(x => x.Outcome ?? 0)
			};
			c.State.Entities.ReconciliationActs.Save(organizationId, act);
			return act.Id;
		}

		private static MobileContractor RequireContractor(Call c, Guid organizationId, Guid contractorId)
		{
			var contractor = c.State.Entities.Contractors.Find(organizationId, contractorId);
			return contractor == null || contractor.Deleted ? throw new ApiException(400, "Контрагент удалён") : contractor;
		}

		/// <summary>
		/// Every row the contractor's act can hold. What we get (the contractor's documents, its
		/// payments to us) is Income, what we give is Outcome: a positive balance is what we owe.
		/// </summary>
		public static MobileReconciliationActEditableItem[] Rows(Entities entities, Guid organizationId, Guid contractorId)
		{
			var documents = entities.Documents.All(organizationId)
				.Where(x => !x.Deleted && x.ContractorId == contractorId && x.Date.HasValue && (Outgoing.Contains(x.Type) || Incoming.Contains(x.Type)))
				.Select(x =>
				{
					var sum = entities.DocumentItems.All(organizationId).Where(i => !i.Deleted && i.DocumentId == x.Id).Sum(i => i.Sum ?? i.Price * i.Quantity);
					var incoming = Incoming.Contains(x.Type);
					return new MobileReconciliationActEditableItem
					{
						SourceId = x.Id,
						Included = true,
						Type = DocumentRow,
						Number = x.Number,
						Date = x.Date.Value.Date,
						Income = incoming ? sum : (decimal?)null,
						Outcome = incoming ? (decimal?)null : sum,
						Description = typeof(MobileDocumentType).GetField(x.Type.ToString()).GetCustomAttribute<EnumMemberDescAttribute>()?.Text + " № " + x.Number + " от " + x.Date.Value.ToString("dd.MM.yyyy"),
						DocumentTypeCode = x.Type.ToString()
					};
				});
			var payments = entities.KdrLines.All(organizationId)
				.Where(x => !x.Deleted && x.ContractorId == contractorId)
				.Select(x => new MobileReconciliationActEditableItem
				{
					SourceId = x.Id,
					Included = true,
					Type = PaymentRow,
					Number = x.DocumentNumber,
					Date = x.Date.Date,
					Income = x.IsCredit ? (decimal?)null : x.Sum,
					Outcome = x.IsCredit ? x.Sum : (decimal?)null,
					Description = (x.IsCredit ? "Оплата контрагенту" : "Оплата от контрагента") + (string.IsNullOrEmpty(x.DocumentNumber) ? "" : " № " + x.DocumentNumber),
					DocumentTypeCode = "Payment"
				});
			return documents.Concat(payments).ToArray();
		}

		private static decimal Total(IEnumerable<MobileReconciliationActEditableItem> rows, MobileReconciliationActItemType type, Func<MobileReconciliationActEditableItem, decimal?> sum)
		{
			return rows.Where(x => x.Type == type).Sum(x => sum(x) ?? 0);
		}
	}
}
