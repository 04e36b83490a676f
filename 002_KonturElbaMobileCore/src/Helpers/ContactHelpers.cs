/*
 * Checks whether a contractor contact has any content, and splits its phone field into text pieces
 * in which recognised numbers are marked clickable. Joining the returned pieces in order gives
 * back the original string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class ContactHelpers
    {
        public static bool IsFilled(this MobileContractorContact contact)
        {
            return contact.Name.IsFilledWithoutSpaces()
                || contact.RepresentativePost.IsFilledWithoutSpaces()
                || contact.Phone.IsFilledWithoutSpaces()
                || contact.Email.IsFilledWithoutSpaces();
        }

        public static ClickableString[] GetPhones(this MobileContractorContact contact)
        {
            // When the field is empty or holds no recognisable number, the whole value comes back
            // as a single non-clickable piece.
            var defaultResult = new[] { new ClickableString(contact.Phone, false) };
            if (contact.Phone.IsEmpty())
            {
                return defaultResult;
            }
            // Matches either 7, 8, +7 or an opening bracket followed by ten digits that spaces,
            // hyphens or brackets may separate, or five to ten digits that only hyphens or
            // brackets may separate.
            var matches = Regex.Matches(
                contact.Phone,
                "(?:(?:7|8|\\+7|\\()(?:[-() ]*\\d){10}|(?:[-()]*\\d){5,10})"
            );
            if (matches.Count == 0)
            {
                return defaultResult;
            }
            var allPhones = matches.Cast<Match>().ToArray();
            var result = new List<ClickableString>();
            // For "tel 89123456789 or 12345" the loop yields "tel " (plain), "89123456789"
            // (clickable), " or " (plain) and "12345" (clickable). No tail is added because the
            // last match ends the string.
            for (int i = 0; i < allPhones.Length; i++)
            {
                var phone = allPhones[i];
                if (i == 0)
                {
                    if (phone.Index > 0)
                    {
                        var header = contact.Phone.Remove(phone.Index);
                        result.Add(new ClickableString(header, false));
                    }
                }
                else
                {
                    // Cuts the string at the current match, then drops everything up to the end of
                    // the previous match, leaving only the gap between the two.
                    var between = contact.Phone.Remove(phone.Index)
                        .Substring(allPhones[i - 1].Index + allPhones[i - 1].Length);
                    result.Add(new ClickableString(between, false));
                }

                result.Add(new ClickableString(phone.Value, true));

                if (i == allPhones.Length - 1)
                {
                    var afterTheLastPhone = phone.Index + phone.Length;
                    if (afterTheLastPhone < contact.Phone.Length)
                    {
                        var tail = contact.Phone.Substring(afterTheLastPhone);
                        result.Add(new ClickableString(tail, false));
                    }
                }
            }

            return result.ToArray();
        }
    }
}
