/*
 * Splits a 12-character phone string into groups of 2, 3, 3, 2 and 2 characters separated by
 * spaces, e.g. "ABCDEFGHIJKL" → "AB CDE FGH IJ KL".
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class PhoneNumberHelpers
    {
        public static string PrettyPrint(string phoneNumber)
        {
            // Null, empty or whitespace input gives ""; any length other than 12 is returned
            // unchanged.
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return "";
            }
            if (phoneNumber.Length != 12)
            {
                return phoneNumber;
            }
            
            var firstPart = phoneNumber.Substring(0, 2);
            var secondPart = phoneNumber.Substring(2, 3);
            var thirdPart = phoneNumber.Substring(5, 3);
            var fourthPart = phoneNumber.Substring(8, 2);
            var fifthPart = phoneNumber.Substring(10, 2);

            return $"{firstPart} {secondPart} {thirdPart} {fourthPart} {fifthPart}";
        }
    }
}
