/*
 * Saves a contractor's bank account locally, queues a matching server command, and keeps the
 * IsDefault flag consistent among that contractor's open accounts. Save first asks CheckDefault,
 * which may change the saved account's own IsDefault and returns at most one other account whose
 * flag it also changed. Save then stores and pushes the saved account, followed by that other
 * account. Reelect picks a replacement default when the current one goes away.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.DomainModel.Contractors
{
    public class ContractorBankAccountRepository
    {
        public ContractorBankAccountRepository(IOrganizationScope organizationScope, IServer server)
        {
            this.organizationScope = organizationScope;
            this.server = server;
        }

        public void Save(ContractorBankAccount bankAccount)
        {
            // An empty Id marks a new account, and this decides between the Create and Save
            // commands. It must be read before the Id is assigned below.
            var isNew = bankAccount.Id == Guid.Empty;
            if (isNew)
                bankAccount.Id = Guid.NewGuid();

            // This runs before the save, so the query inside sees the stored state. It can also
            // adjust bankAccount.IsDefault before that value is persisted.
            var ourBankAccountsWithChanged = CheckDefault(bankAccount);

            organizationScope.Save(bankAccount);
            PushBankAccount(bankAccount, isNew);
            if (ourBankAccountsWithChanged == null)
                return;

            organizationScope.Save(ourBankAccountsWithChanged);
            // The second account always already exists, so it is pushed as an update.
            PushBankAccount(ourBankAccountsWithChanged, false);
        }
        
        private ContractorBankAccount CheckDefault(ContractorBankAccount changed)
        {
            // Loads every non-closed account of the same contractor from storage. If the saved
            // account exists and is not closed, its stored copy is in the list, so its old
            // IsDefault counts in the checks below.
            var currentDefaultsAccounts = organizationScope
                .Select<ContractorBankAccount>()
                .Where(x => !x.Closed && x.ContractorId == changed.ContractorId)
                .ToArray();

            // Deleting an account that is not the default changes no other account. Deleting the
            // default hands the default to another account through Reelect.
            if (changed.Deleted)
            {
                if (!changed.IsDefault)
                    return null;
                return Reelect(currentDefaultsAccounts, changed);
            }
            // A closed account loses default status. Unless another open account is already the
            // default, Reelect gives it to another open account, if one exists.
            if (changed.Closed)
                return !changed.IsDefault && currentDefaultsAccounts.Any(x => x.IsDefault && x.Id != changed.Id)
                    ? null
                    : Reelect(currentDefaultsAccounts, changed);

            // The saved account claims the default, so any other account that held it is cleared
            // and returned to be saved too.
            if (changed.IsDefault)
            {
                var currentDefaultAccount = currentDefaultsAccounts.SingleOrDefault(x => x.IsDefault && x.Id != changed.Id);
                if (currentDefaultAccount == null)
                    return null;
                currentDefaultAccount.IsDefault = false;
                return currentDefaultAccount;
            }

            // When no open account is the default, the saved one becomes it. For example, the
            // first account of a contractor meets an empty list, All returns true, and IsDefault
            // is set.
            if (currentDefaultsAccounts.All(x => !x.IsDefault))
            {
                changed.IsDefault = true;
                return null;
            }

            var actualDefaultAccount = currentDefaultsAccounts.Single(x => x.IsDefault);

            // The stored default is this account, but its new value is not the default. If it is
            // the only open account it stays the default, and returning it makes Save store and
            // push it a second time. Otherwise Reelect moves the default elsewhere.
            if (actualDefaultAccount.Id == changed.Id)
            {
                if (currentDefaultsAccounts.Length == 1)
                {
                    changed.IsDefault = true;
                    return changed;
                }
                return Reelect(currentDefaultsAccounts, changed);
            }

            // Another account holds the default. A General account keeps it; any other type gives
            // it up to the saved account.
            if (actualDefaultAccount.Type == MobileBankAccountType.General)
                return null;

            changed.IsDefault = true;
            actualDefaultAccount.IsDefault = false;
            return actualDefaultAccount;
        }
        
        /// <summary>
        /// Clears the flag on changed and picks a new default from the other accounts, leaving out
        /// Deposited ones. Candidates are ordered by Type ascending, then assigned accounts before
        /// unassigned ones, because descending on a bool puts true first. Returns null when no
        /// candidate remains.
        /// </summary>
        private static ContractorBankAccount Reelect(
                    System.Collections.Generic.IEnumerable<ContractorBankAccount> activeAccounts,
                    ContractorBankAccount changed)
        {
            changed.IsDefault = false;

            if (!activeAccounts
                .Where(x => x.Id != changed.Id && x.Type != MobileBankAccountType.Deposited).OrderBy(x => x.Type)
                .ThenByDescending(x => x.IsAssigned())
                .TryFirst(out var newDefault))
                return null;

            newDefault.IsDefault = true;
            return newDefault;
        }
        
        private void PushBankAccount(ContractorBankAccount bankAccount, bool isNew)
        {
            // Deleted is checked first, so an account that is new and deleted at once sends only a
            // Delete command.
            if (bankAccount.Deleted)
                server.Push(new DeleteContractorBankAccountCommand(bankAccount.Id));
            else if (isNew)
                server.Push(new CreateContractorBankAccountCommand(bankAccount.Id));
            else
                server.Push(new SaveContractorBankAccountCommand(bankAccount.Id));
        }

        private readonly IOrganizationScope organizationScope;
        private readonly IServer server;
    }
}
