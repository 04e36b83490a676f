/*
 * Validates single addresses and address lists with two case-insensitive regexes, and pulls valid
 * addresses out of free text. GetEmails splits on commas, semicolons and spaces and keeps only the
 * pieces that pass IsValidEmail; GetEmailsString joins what survives from several inputs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class EmailHelpers
    {
        // Документация по стандарту: https://tools.ietf.org/html/rfc822#section-6
        // Пример: "^[a-zа-я0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zа-я0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zа-я0-9](?:[a-zа-я0-9-]*[a-zа-я0-9])?\.)+[a-zа-я]{2,10}$"
        // Так как это клиентская валидация, паттерн нужно делать как можно шире.
        private static readonly Regex emailValidationRegex = new Regex(@"^[a-zа-яё0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zа-яё0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zа-яё0-9](?:[a-zа-яё0-9-]*[a-zа-яё0-9])?\.)+(?:[a-zа-яё]{2,13})$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        // Регулярка выражение для текста с емейлами через пробел или запятую
        // Документация по стандарту: https://tools.ietf.org/html/rfc822#section-6
        // Пример: "^(([\w_\-\.]+)@([\w_\-\.]+)\.([a-zа-яё]{2,5}){1,25})+(([;, .]*)(([\w_\-\.]+)@([\w_\-\.]+)\.([a-zа-яё]{2,5}){1,25})+)*$"
        // Так как это клиентская валидация, паттерн нужно делать как можно шире.
        private static readonly Regex emailListValidationRegex = new Regex(@"^[\w_\-\.]+(?>@[\w_\-\.]+\.[a-zа-яё]{2,125}[;, .]*[\w_\-\.]+(?=@))*@[\w_\-\.]+\.[a-zа-яё]{2,125}$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        /// <summary>
        /// The top-level domain must be 2 to 13 Latin or Cyrillic letters, ё included; null or
        /// empty gives false without running the regex.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && emailValidationRegex.IsMatch(email);
        }

        /// <summary>
        /// The whole string must be addresses separated by any run, possibly empty, of ';', ',',
        /// space or '.'. One bad piece makes the list invalid, whereas GetEmails would drop that
        /// piece.
        /// </summary>
        public static bool IsValidEmailList(string emailList)
        {
            return !string.IsNullOrEmpty(emailList) && emailListValidationRegex.IsMatch(emailList);
        }

        public static IEnumerable<string> GetEmails(this string emails)
        {
            return
                emails
                .EmptyIfNull()
                .Split(new[] {",", ";", " "}, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(email => email.TrimSafe())
                .Where(p => IsValidEmail(p));
        }

        public static IEnumerable<string> GetEmails(this IEnumerable<string> emails)
        {
            // ToArray materializes the result, so each string is split only once; a null
            // collection gives null, not an empty sequence.
            if (emails != null)
                return emails.SelectMany(GetEmails).ToArray();

            return null;
        }

        public static string GetEmailsString(char separator, params string[] emails)
        {
            var emailsCollection = GetEmails(emails);

            if (!emailsCollection.Any())
                return string.Empty;

            return string.Join($"{separator} ", emailsCollection);
        }
    }
}
