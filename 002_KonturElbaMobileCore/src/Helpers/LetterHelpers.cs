/*
 * Extension helpers that turn a Letter's status, fund and date into display text.
 */
using Kontur.Elba.Mobile.Core.DomainModel.Letters;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class LetterHelpers
    {
        /// <summary>
        /// Returns the status text with an error flag. Failed decryption, a failed signature check
        /// and corruption share one error text, and any other status gives null text with no error.
        /// </summary>
        public static (string statusText, bool isError) GetStatus(this Letter letter)
        {
            switch (letter.Status)
            {
                case MobileLetterViewStatus.DecryptionFailed:
                    return ("Невозможно расшифровать", isError: true);
                case MobileLetterViewStatus.SignatureVerificationFailed:
                case MobileLetterViewStatus.Corrupted:
                    return ("Невозможно расшифровать", isError: true);
                case MobileLetterViewStatus.NotDelivered:
                case MobileLetterViewStatus.NotDelivered2:
                    return ("Письмо ещё в пути", isError: false);
                case MobileLetterViewStatus.Delivered:
                    return ("Доставлено", isError: false);
                case MobileLetterViewStatus.ImSynFail:
                case MobileLetterViewStatus.NotDeliveredToTaxOffice:
                    return ("Письмо не дошло до налоговой", isError: true);
                default:
                    return (null, isError: false);
            }
        }

        public static string FormatFundName(this Letter letter)
        {
            // A blank fund name falls back to an abbreviation chosen by FundType, or null for any
            // other fund type.
            if (letter.FundName.IsNotFilled())
            {
                switch (letter.FundType)
                {
                    case MobileFundType.Tax:
                        return "ФНС";
                    case MobileFundType.Pfr:
                        return "ПФР";
                    default:
                        return null;
                }
            }

            // A new regex is built on each call and replaces the full inspectorate name, in any
            // letter case, with its abbreviation: "Межрайонная инспекция Федеральной налоговой
            // службы № 5" becomes "Межрайонная ИФНС № 5".
            var regex = new System.Text.RegularExpressions.Regex("инспекция Федеральной налоговой службы",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return regex.Replace(letter.FundName.Trim(), "ИФНС");
        }

        public static string FormatDate(this Letter letter)
        {
            return letter.Date.FormatAsDateAndMonthAndOptionalYearLong();
        }
    }
}
