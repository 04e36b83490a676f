/*
 * Same shape as the organization's bank account API but for contractor accounts: delete by id
 * within an organization, or publish a contractor account.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents;

namespace Kontur.Elba.Mobile.Core.Api.BankAccounts
{
    public interface IContractorBankAccountsApi
    {
        Task<BankAccountDeleteResult> DeleteBankAccount(Guid bankAccountId, Guid organizationId);
        Task PublishBankAccount(ContractorBankAccount account);
    }
}
