/*
 * Accepts an array of bank accounts only when it holds at least one open ruble account; a null
 * array or one without such an account gets a short error code.
 */
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.UI.Validators;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class RubleBankAccountsValidator : IValidator<BankAccount[]>
    {
        public ValidationResult Validate(BankAccount[] value)
        {
            if (value == null)
            {
                return ValidationResult.Error("null");
            }
            // Keeps accounts that are not closed and whose currency code is "RUB". An array
            // holding only closed or foreign accounts ends up empty here and fails.
            var openAccounts = value.Where(x => !x.Closed && x.CurrencyCharCode == "RUB").ToArray();
            if (!openAccounts.Any())
            {
                return ValidationResult.Error("no accounts");
            }
            if (openAccounts.All(x => x.Closed))
            {
                return ValidationResult.Error("no open accounts");
            }
            return ValidationResult.Success();
        }
    }
}
