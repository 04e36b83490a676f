// Stand-in for the app's backend server: money lines, their links to bills and own bank accounts, answered from what it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace StubServer
{
	public static class MoneyApi
	{
		/// <summary>Currencies by the code in an account number's digits 6–8 (810 is the old code of the rouble).</summary>
		private static readonly Dictionary<string, string> Currencies = new Dictionary<string, string>
		{
			{ "810", "RUB" }, { "643", "RUB" }, { "840", "USD" }, { "978", "EUR" }, { "156", "CNY" }
		};

		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			routes["POST MobileEditPayment/Save"] = c =>
			{
				var organizationId = c.Organization().Id;
				var payment = c.Body<MobilePayment>();
				payment.OrganizationId = organizationId;
				payment.CanGetRelations = CanGetRelations(payment);
				c.State.Entities.KdrLines.Save(organizationId, payment);
				return null;
			};
			// A deleted payment takes its links to bills with it.
			routes["POST MobileEditPayment/Delete"] = c =>
			{
				var organizationId = c.Organization().Id;
				var id = c.QueryGuid("id");
				var entities = c.State.Entities;
				entities.KdrLines.Delete(organizationId, id);
				foreach (var relation in entities.PaymentBillRelations.All(organizationId).Where(x => x.PaymentId == id && !x.Deleted).ToArray())
					entities.PaymentBillRelations.Delete(organizationId, relation.Id);
				return null;
			};
			// The server gives an account its currency by its number; one default account at a time.
			routes["POST MobileEditBankAccount/Save"] = c =>
			{
				var organizationId = c.Organization().Id;
				var account = c.Body<MobileBankAccount>();
				account.OrganizationId = organizationId;
				var number = account.Account?.Account ?? "";
				account.CurrencyCharCode = number.Length == 20 && Currencies.TryGetValue(number.Substring(5, 3), out var currency) ? currency : "RUB";
				var table = c.State.Entities.BankAccounts;
				if (account.IsDefault)
				{
					foreach (var other in table.All(organizationId).Where(x => x.Id != account.Id && x.IsDefault && !x.Deleted).ToArray())
					{
						other.IsDefault = false;
						table.Save(organizationId, other);
					}
				}
				table.Save(organizationId, account);
				return null;
			};
			// An account that a money line names stays.
			routes["POST MobileEditBankAccount/DeleteById"] = c =>
			{
				var organizationId = c.Organization().Id;
				var id = c.QueryGuid("bankAccountId");
				if (c.State.Entities.KdrLines.All(organizationId).Any(x => x.BankAccountId == id && !x.Deleted))
					return BankAccountDeleteResult.CantDelete;
				c.State.Entities.BankAccounts.Delete(organizationId, id);
				return BankAccountDeleteResult.Success;
			};
		}

		/// <summary>
		/// A payment can be linked to bills when it names a contractor and its operation type is one of the contractor's
		/// (not a tax or a contribution).
		/// </summary>
		public static bool CanGetRelations(MobilePayment payment)
		{
			var type = PaymentReferences.Load().OperationTypeReference
				.FirstOrDefault(x => x.Key == payment.OperationTypeCode && x.FormOfMoney == payment.FormOfMoney && x.IsIncome == !payment.IsCredit);
			return payment.ContractorId != null && type != null && type.ContractorType == MobileContractorType.OurContractors && type.TaxSubject == null;
		}
	}
}
