/*
 * Follows the same shape as BankAccountsApi, but against the contractor bank account endpoints.
 * Delete by id returns the server's result, and save posts the converted account.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents;

namespace Kontur.Elba.Mobile.Core.Api.BankAccounts
{
	public class ContractorBankAccountsApi : IContractorBankAccountsApi
	{
		private readonly IElbaEndpoint elba;

		public ContractorBankAccountsApi(IElbaEndpoint elba)
		{
			this.elba = elba;
		}

		public async Task<BankAccountDeleteResult> DeleteBankAccount(Guid bankAccountId, Guid organizationId)
		{
			var deleteResult = await elba.PostTo("MobileEditContractorBankAccount/DeleteById")
				.WithOrganizationId(organizationId)
				.WithQuery("bankAccountId", bankAccountId.ToString())
				.ExecuteAsync<BankAccountDeleteResult>()
				.ConfigureAwait(false);
			return deleteResult;
		}

		public Task PublishBankAccount(DomainModel.Contractors.ContractorBankAccount account)
		{
			// A contractor account flagged deleted is rejected with InvalidOperationException
			// before any network call, so such accounts are never saved through this path.
			if (account.Deleted)
				throw new InvalidOperationException("catch me later");
			return elba.PostTo("MobileEditContractorBankAccount/Save")
			           .WithOrganizationId(account.OrganizationId)
			           .WithJsonBody(account.ToMobile())
			           .ExecuteAsync();
		}
	}
}
