/*
 * Extension helpers that query the organization scope for the organization's own bank accounts and
 * for contractors' accounts, and that format account data for display. The query helpers filter on
 * the Closed flag, the "RUB" currency code and, for the selector check, the Personal account type.
 * The Guid overloads of the selector checks forward to their Guid? versions. The formatting
 * helpers build short titles, grouped account numbers and multi-line sub-captions from
 * AccountNumber, BankName and Comment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using BankAccountType = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts.MobileBankAccountType;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
    public static class BankAccountHelpers
    {
        /// <summary>
        /// Returns open RUB accounts with the default one first, because descending order on a bool
        /// puts true before false; the rest follow in creation order.
        /// </summary>
        public static BankAccount[] GetRubList(this IOrganizationScope organizationScope)
        {
            return organizationScope.Select<BankAccount>().Where(x => x.Closed == false && x.CurrencyCharCode == "RUB")
                .OrderByDescending(x => x.IsDefault).ThenBy(x => x.Created).ToArray();
        }

        /// <summary>
        /// Returns null when no open RUB account is flagged as default.
        /// </summary>
        public static BankAccount GetDefaultBankAccount(this OrganizationScope organizationScope)
        {
            return organizationScope.Select<BankAccount>()
                .FirstOrDefault(x => x.CurrencyCharCode == "RUB" && x.IsDefault && x.Closed == false);
        }

        public static bool HaveAnyRubAccounts(this OrganizationScope organizationScope)
        {
            return organizationScope.Select<BankAccount>().Any(x => x.CurrencyCharCode == "RUB" && x.Closed == false);
        }

        public static Guid CashId = Guid.Empty;

        public static string ToShortTitle(this BankAccount bankAccount)
        {
            if (bankAccount == null)
            {
                return "";
            }
            // An account whose Id equals CashId gets a fixed caption instead of its number and
            // bank.
            if (bankAccount.Id == CashId)
            {
                return "Наличными или через ЮMoney";
            }

            // Keeps the first and last four characters, e.g. number 40702810900000001234 at bank B
            // gives "4070 ... 1234, B".
            return bankAccount.AccountNumber.Substring(0, 4) + " ... " +
                   bankAccount.AccountNumber.Substring(bankAccount.AccountNumber.Length - 4, 4) + ", " +
                   bankAccount.BankName;
        }


        public static bool IsNeedShowBankAccountSelector(this Guid? bankAccountId, IOrganizationScope organizationScope,
            bool showClosed = false)
        {
            // Counts open accounts that are either Personal or in RUB; the selector shows when
            // there is more than one.
            var bankAccountsCount =
                organizationScope
                    .Select<BankAccount>()
                    .Where(x => x.Closed == false
                                && (x.Type == BankAccountType.Personal || x.CurrencyCharCode == "RUB"))
                    .Count();


            var show = bankAccountsCount > 1;

            if (!bankAccountId.HasValue) return show;

            var selectedAccount = organizationScope.GetByIdOrDefault<BankAccount>(bankAccountId.Value);

            // A closed selected account turns the selector on if it is the only open account left
            // or if showClosed is set. For example, one open account plus a closed selection gives
            // true, while zero open accounts with showClosed false gives false.
            if (selectedAccount != null && selectedAccount.Closed && (bankAccountsCount == 1 || showClosed))
            {
                show = true;
            }

            return show;
        }

        public static bool IsNeedShowContractorBankAccountSelector(this Guid bankAccountId, Guid? ContractorId,
            IOrganizationScope organizationScope)
        {
            return (bankAccountId as Guid?).IsNeedShowContractorBankAccountSelector(ContractorId, organizationScope);
        }

        public static bool IsNeedShowContractorBankAccountSelector(this Guid? bankAccountId, Guid? ContractorId,
            IOrganizationScope organizationScope)
        {
            if (!ContractorId.HasValue)
            {
                return false;
            }

            // Only the given contractor's open accounts count, and more than one always shows the
            // selector.
            var bankAccountsCount =
                organizationScope
                    .Select<ContractorBankAccount>()
                    .Where(x => x.Closed == false
                                && x.ContractorId == ContractorId)
                    .Count();


            if (bankAccountsCount > 1)
            {
                return true;
            }

            var show = false;

            if (bankAccountId.HasValue)
            {
                var selectedAccount = organizationScope.GetByIdOrDefault<ContractorBankAccount>(bankAccountId.Value);
                // With exactly one open account, a closed selection still shows the selector; with
                // zero open accounts the result stays false.
                if (selectedAccount != null && selectedAccount.Closed && bankAccountsCount == 1)
                {
                    show = true;
                }
            }

            return show;
        }

        public static bool IsNeedShowBankAccountSelector(this Guid bankAccountId, IOrganizationScope organizationScope,
            bool showClosed = false)
        {
            return (bankAccountId as Guid?).IsNeedShowBankAccountSelector(organizationScope, showClosed);
        }

        public static string GetNumberCaptionWithCenterSplit(this BankAccount bankAccount)
        {
            // Example: "40702810900000001234" splits into five four-character groups, and the
            // caption keeps the first and last groups, giving "р/с 4070...1234" followed by the
            // bank name.
            var parts = AccountNumberSplit(bankAccount.AccountNumber).Split(' ');
            return "р/с " + parts.FirstOrDefault() + "..." + parts.LastOrDefault() + " " + bankAccount.BankName;
        }

        public static string AccountNumberSplit(this string accountNumber)
        {
            // Removes spaces, then puts a space after every full four-character block, e.g. "4070
            // 28109" becomes "4070 2810 9"; TrimSafe then handles the space left after a final
            // full block. Null or empty input gives "".
            return string.IsNullOrEmpty(accountNumber)
                ? ""
                : Regex.Replace(accountNumber.Replace(" ", ""), "(.{4})", "$1 ").TrimSafe();
        }

        public static string GetTransitAccountNumber(this IEnumerable<BankAccount> bankAccounts,
            BankAccount currencyAccount)
        {
            if (currencyAccount.TransitAccountId == null)
            {
                return null;
            }

            // Single throws unless exactly one account in bankAccounts has the transit Id.
            return
                bankAccounts
                    .Single(x => x.Id == currencyAccount.TransitAccountId.Value).AccountNumber;
        }

        public static string GetBankAccountsTitlePlural(int count)
        {
            // Zero and negative counts also get the singular title.
            return count <= 1 ? "Расчётный счёт" : "Расчётные счета";
        }

        public static string GetBankSubCaptionText(this BankAccount bankAccount)
        {
            // Lines are added in the order closed, default, comment, each ending in a line break.
            // A non-empty result therefore ends with a newline, and an account with none of the
            // three gives "".
            var stringBuilder = new System.Text.StringBuilder();

            if (bankAccount.Closed)
            {
                stringBuilder.AppendLine("Закрыт");
            }

            if (bankAccount.IsDefault)
            {
                stringBuilder.AppendLine("Используется по умолчанию");
            }

            var description = bankAccount.Comment;
            if (description.IsFilled())
            {
                stringBuilder.AppendLine(description);
            }

            return stringBuilder.ToString();
        }
    }
}
