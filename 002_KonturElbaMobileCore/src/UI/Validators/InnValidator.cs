/*
 * Validates an INN for a given legal form. The empty case depends on allowEmpty, a person needs 12
 * characters and a legal firm 10, and then the matching checksum from InnFormatValidatorHelper
 * must pass.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class InnValidator : IValidator<string>
    {
        private readonly MobileLegalFormType legalFormType;
        private readonly bool allowEmpty;

        public InnValidator(MobileLegalFormType legalFormType, bool allowEmpty)
        {
            this.legalFormType = legalFormType;
            this.allowEmpty = allowEmpty;
        }

        public ValidationResult Validate(string inn)
        {
            if (allowEmpty)
            {
                if (string.IsNullOrEmpty(inn))
                    return ValidationResult.Success();
            }
            else if (string.IsNullOrEmpty(inn))
                return ValidationResult.Error("ИНН необходимо заполнить");
            // Legal forms other than Person and LegalFirm skip both length checks and fall through
            // to the 10-digit checksum, which fails any input that is not exactly ten digits.
            if (legalFormType == MobileLegalFormType.Person && inn.Length != 12)
                return ValidationResult.Error("ИНН должен состоять из 12 символов");
            if (legalFormType == MobileLegalFormType.LegalFirm && inn.Length != 10)
                return ValidationResult.Error("ИНН должен состоять из 10 символов");
            // The length checks come first so that a wrong length gets its own message rather than
            // the generic checksum error.
            if (!(legalFormType == MobileLegalFormType.Person
                    ? InnFormatValidatorHelper.IsValidIpInn(inn)
                    : InnFormatValidatorHelper.IsValidUlInn(inn)))
                return ValidationResult.Error("ИНН указан неверно, исправьте его");
            return ValidationResult.Success();
        }
    }
}
