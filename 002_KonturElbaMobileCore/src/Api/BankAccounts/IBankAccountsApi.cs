/*
 * Server operations for the organization's own bank accounts: deleting by account and organization
 * id with a typed result, and publishing a domain account.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents;

namespace Kontur.Elba.Mobile.Core.Api.BankAccounts
{
    public interface IBankAccountsApi
    {
        Task<BankAccountDeleteResult> DeleteBankAccount(Guid bankAccountId, Guid organizationId);
        Task PublishBankAccount(BankAccount account);
    }
}
