/*
 * Saves bank accounts in the organization scope, maintains the default flag among open RUB
 * accounts, and queues one server command for each stored account. Save gives a new account an Id.
 * CheckDefault then adjusts IsDefault on the changed account and may flip it on one other account,
 * which it returns. The changed account is stored and pushed first, then the returned account.
 * Reelect picks a successor when the changed account gives up default status. PushBankAccount
 * chooses a delete, create or save command from the account's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.DomainModel.BankAccounts
{
    public class BankAccountRepository
    {
        private readonly IOrganizationScope organizationScope;
        private readonly IServer server;

        public BankAccountRepository(IOrganizationScope organizationScope, IServer server)
        {
            this.organizationScope = organizationScope;
            this.server = server;
        }

        public void Save(BankAccount bankAccount)
        {

            // Guid.Empty marks an unsaved account; this is recorded before the Id is set so the
            // push sends a create rather than a save.
            var newAccount = bankAccount.Id == Guid.Empty;
            
            if (newAccount)
                bankAccount.Id = Guid.NewGuid();

            // Runs before storing so the changed account is saved with its final IsDefault value.
            var updatedDefaultAccount = CheckDefault(bankAccount);

            organizationScope.Save(bankAccount);
            PushBankAccount(bankAccount, newAccount);

            if (updatedDefaultAccount == null)
                return;

            organizationScope.Save(updatedDefaultAccount);
            PushBankAccount(updatedDefaultAccount, false);
        }

        private BankAccount CheckDefault(BankAccount changed)
        {
            // Only accounts that are not closed and whose currency is RUB take part in the default
            // election.
            var activeAccounts = organizationScope.Select<BankAccount>().Where(x => !x.Closed && x.CurrencyCharCode == "RUB").ToArray();
            
            if (changed.Deleted)
            {
                // Deleting the default account hands the status to a successor; deleting any other
                // account changes no one else.
                return changed.IsDefault ? Reelect(activeAccounts, changed) : null;
            }

            if (changed.Closed)
            {
                // A closed account always gives up default status; a successor is elected only when
                // no other account holds it.
                if (activeAccounts.Any(x => x.IsDefault && x.Id != changed.Id))
                {
                    changed.IsDefault = false;
                    return null;
                }

                return Reelect(activeAccounts, changed);
            }

            // Making an account the default unflags the other default, if there is one, and
            // returns it to be saved; SingleOrDefault throws if two other accounts are flagged.
            if (changed.IsDefault)
            {
                var currentDefaultAccount = activeAccounts.SingleOrDefault(x => x.IsDefault && x.Id != changed.Id);

                if (currentDefaultAccount == null)
                    return null;

                currentDefaultAccount.IsDefault = false;
                return currentDefaultAccount;
            }

            // No open RUB account is the default yet, so the changed account takes the status.
            if (activeAccounts.All(x => !x.IsDefault))
            {
                changed.IsDefault = true;
                return null;
            }

            // At least one open account is the default here; Single throws if there are more.
            var defaultAccount = activeAccounts.Single(x => x.IsDefault);

            // The stored default arrives with IsDefault false: as the only open account it keeps
            // the status and is returned, so it is stored and pushed twice; otherwise a successor
            // is elected.
            if (defaultAccount.Id == changed.Id)
            {
                if (activeAccounts.Length == 1)
                {
                    changed.IsDefault = true;
                    return changed;
                }

                return Reelect(activeAccounts, changed);
            }
            
            // A Secondary default keeps its status and the changed account stays non-default;
            // otherwise the changed account takes over and the old default is returned unflagged.
            if (defaultAccount.Type == MobileBankAccountType.Secondary) 
                return null;
            
            changed.IsDefault = true;
            defaultAccount.IsDefault = false;
            return defaultAccount;
        }

        private static BankAccount Reelect(IEnumerable<BankAccount> activeAccounts, BankAccount changed)
        {
            changed.IsDefault = false;
            
            // Candidates exclude the changed account and Transit accounts, ordered by Type and
            // then with assigned accounts first; with no candidate the result is null and no
            // account is the default.
            if (!activeAccounts
                .Where(x => x.Id != changed.Id && x.Type != MobileBankAccountType.Transit)
                .OrderBy(x => x.Type)
                .ThenByDescending(x => x.IsAssigned())
                .TryFirst(out var newDefault))
                return null;

            newDefault.IsDefault = true;
            return newDefault;
        }

        private void PushBankAccount(BankAccount bankAccount, bool isNew)
        {
            // Deletion takes priority over isNew, so an account deleted before it was ever saved
            // sends only a delete command.
            if (bankAccount.Deleted)
            {
                server.Push(new DeleteBankAccountCommand(bankAccount.Id));
            }
            else if (isNew)
            {
                server.Push(new CreateBankAccountCommand(bankAccount.Id));
            }
            else
            {
                server.Push(new SaveBankAccountCommand(bankAccount.Id));
            }
        }
    }
}
