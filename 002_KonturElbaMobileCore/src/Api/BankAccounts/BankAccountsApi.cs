/*
 * Deletes and saves an organization's bank accounts on the server. Each request is scoped by the
 * given organization id or by the account's own one.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents;

namespace Kontur.Elba.Mobile.Core.Api.BankAccounts
{
	public class BankAccountsApi : IBankAccountsApi
	{
		private readonly IElbaEndpoint elba;

		public BankAccountsApi(IElbaEndpoint elba)
		{
			this.elba = elba;
		}

		public async Task<BankAccountDeleteResult> DeleteBankAccount(Guid bankAccountId, Guid organizationId)
		{
			var deleteResult = await elba.PostTo("MobileEditBankAccount/DeleteById")
				.WithOrganizationId(organizationId)
				.WithQuery("bankAccountId", bankAccountId.ToString())
				.ExecuteAsync<BankAccountDeleteResult>()
				.ConfigureAwait(false);
			return deleteResult;
		}

		public Task PublishBankAccount(DomainModel.BankAccounts.BankAccount account)
		{
			// An account already marked deleted throws before any request is made; removal goes
			// through DeleteBankAccount by id instead. Otherwise Save posts the converted account
			// as JSON.
			if (account.Deleted)
				throw new InvalidOperationException("catch me later");
			return elba.PostTo("MobileEditBankAccount/Save")
			           .WithOrganizationId(account.OrganizationId)
			           .WithJsonBody(account.ToMobile())
			           .ExecuteAsync();
		}
	}
}
