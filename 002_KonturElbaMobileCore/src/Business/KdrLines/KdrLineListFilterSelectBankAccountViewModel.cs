/*
 * Modal picker for a single bank account in the list filter. Init receives the current choice and
 * builds one row per organization account. SelectBankAccount or SelectAllBankAccount replaces
 * BankAccount and closes the page. Output then hands the result back to the opener, where null
 * means no bank-account filter.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using BankAccountType = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts.MobileBankAccountType;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineListFilterSelectBankAccountViewModel : ElbaViewModel, IInitableModel<BankAccount>, IModalPage
    {
        private readonly OrganizationScope organizationScope;

        public override string Title =>
            "Расчётный счёт";

        public BankAccount BankAccount { get; private set; }
        
        public BankAccountViewData[] bankAccountsView { get; private set; }
        
        public KdrLineListFilterSelectBankAccountViewModel(OrganizationScope organizationScope)
        {
            this.organizationScope = organizationScope;
        }

        public void Init(BankAccount bankAccount)
        {
            BankAccount = bankAccount;
            var bankAccounts = organizationScope
                .Select<BankAccount>()
                .ToArray();

            // A single non-ruble account turns on currency display for every row, so all rows are
            // formatted alike.
            var showCurrency = bankAccounts.Any(x => x.Type != BankAccountType.AccountRuble);

            bankAccountsView = bankAccounts
                .OrderBy(x => !x.IsDefault).ThenBy(x => x.Created)
                .Select(x => new BankAccountViewData
                {
                    BankAccount = x,
                    ShowCurrency = showCurrency,
                    Selected = BankAccount != null && x.AccountNumber == BankAccount.AccountNumber
                })
                .ToArray();
        }

        private static string GetTransitAccountNumber(System.Collections.Generic.IEnumerable<BankAccount> bankAccounts, BankAccount currencyAccount)
        {
            if (!currencyAccount.TransitAccountId.HasValue)
                return null;

            return bankAccounts.Single(x => x.Id == currencyAccount.TransitAccountId.Value).AccountNumber;
        }

        public object Output()
        {
            return BankAccount;
        }

        public IActionResult SelectAllBankAccount()
        {
            // Null stands for all accounts. Output returns it and the filter view model's callback
            // stores it as no bank-account filter.
            BankAccount = null;
            return Close();
        }
        
        public IActionResult SelectBankAccount(BankAccountViewData bankAccountViewData)
        {
            BankAccount = bankAccountViewData.BankAccount;
            return Close();
        }
    }
}
