/*
 * Checks a bank account number against a BIK, the accounts that already exist and, when matchBik
 * is set, the BIK-based checksum in MatchControlSum. Validate returns the first failure it finds
 * in a fixed order, so the message shown depends on that order.
 */
using System.Linq;

using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class AccountNumberValidator
    {
        private readonly bool matchBik;
        private string[] existingAccountNumbers;

        public AccountNumberValidator(string[] existingAccountNumbers = null, bool matchBik = false)
        {
            this.matchBik = matchBik;
            this.existingAccountNumbers = existingAccountNumbers ?? new string[] { };
        }

        /// <summary>
        /// A non-null imputExistingAccountNumbers replaces the stored list for this call and every
        /// later one. When no BIK is given, only presence is checked.
        /// </summary>
        public ValidationResult Validate(string accountNumber, string bik, string[] imputExistingAccountNumbers = null)
        {
            if (imputExistingAccountNumbers != null)
                this.existingAccountNumbers = imputExistingAccountNumbers;
            if (string.IsNullOrEmpty(bik))
            {
                return string.IsNullOrEmpty(accountNumber)
                    ? ValidationResult.Error("Необходимо ввести номер счёта")
                    : ValidationResult.Success();
            }
            if (accountNumber.IsNotFilled())
            {
                return ValidationResult.Error("Необходимо ввести номер счёта");
            }
            if (existingAccountNumbers.Any(x => x == accountNumber))
            {
                return ValidationResult.Error("Такой счёт уже создан");
            }
            // Zero-based characters 5 to 7 must read 810. Inputs of nine characters or fewer skip
            // this check and fail the 20-digit check below instead.
            if (accountNumber.Length > 9 && !accountNumber.Substring(5, 3).Equals("810"))
            {
                return ValidationResult.Error("Из мобильного приложения можно заводить только рублёвые счета");
            }
            if (!accountNumber.IsOnlyDigits(20))
            {
                return ValidationResult.Error("Номер расчётного счёта состоит из 20 цифр");
            }
            if (matchBik)
            {
                if (!MatchControlSum(accountNumber, bik))
                {
                    return ValidationResult.Error("Некорректный номер счёта");
                }
                return ValidationResult.Success();
            }
            return ValidationResult.Success();
        }

        /// <summary>
        /// Prefixes three BIK digits to the account number, weights the resulting 23 digits by the
        /// repeating pattern 7, 1, 3, and passes when the sum ends in 0. Zip stops at the shorter
        /// sequence, so a short account is summed only as far as it goes.
        /// </summary>
        public static bool MatchControlSum(string accountNumber, string bik)
        {
            if (accountNumber == null)
                return false;
            accountNumber = accountNumber.EmptyIfNull();
            bik = bik.EmptyIfNull();
            if (!bik.IsOnlyDigits(9))
            {
                return false;
            }
            var weights = new[]
                {
                    7, 1, 3, 7, 1, 3, 7, 1, 3, 7, 1, 3, 7, 1, 3, 7, 1, 3, 7, 1, 3, 7, 1
                };
            // If BIK characters 6 and 7 are both 0, the prefix is characters 0, 4 and 5; otherwise
            // it is the last three characters. For example, "012345006" gives "045".
            var lastThree = bik[6] == '0' && bik[7] == '0' ? new string(new[] {bik[0], bik[4], bik[5]}) : bik.Substring(bik.Length - 3, 3);
            var valuesCodes = (lastThree + accountNumber).ToCharArray().Select(x => ((int) x) - '0').ToArray();
            var crsSum = weights.Zip(valuesCodes, (a, b) => a*b).Sum();
            return crsSum%10 == 0;
        }
    }
}
