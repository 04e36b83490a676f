/*
 * Asks for a phone call to a cleaned-up number.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using System.Text.RegularExpressions;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class CallPhoneActionResult : IActionResult
    {
        public CallPhoneActionResult(string phone)
        {
            // Keeps only digits and plus signs, so "+1 (23) 4-5" becomes "+12345". A null phone
            // throws inside Regex.Replace.
            Phone = Regex.Replace(phone, "[^0-9+]", "");
        }
        
        public string Phone { get; private set; }
    }
}
