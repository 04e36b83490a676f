/*
 * Validates an array of bank accounts. It returns an error for null, for an empty array, or when
 * every account is closed, and success once at least one account is open.
 */
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.UI.Validators;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class BankAccountsValidator : IValidator<BankAccount[]>
    {
        public ValidationResult Validate(BankAccount[] value)
        {
            if (value == null)
            {
                return ValidationResult.Error("null");
            }
            if (!value.Any())
            {
                return ValidationResult.Error("no accounts");
            }

            // The emptiness check must come first, because All is true for an empty array and
            // would otherwise report "no open accounts".
            if (value.All(x => x.Closed))
            {
                return ValidationResult.Error("no open accounts");
            }

            return ValidationResult.Success();
        }
    }
}
