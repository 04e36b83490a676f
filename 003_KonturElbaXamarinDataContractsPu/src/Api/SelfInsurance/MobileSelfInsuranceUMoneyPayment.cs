/*
 * One online payment option: a description, a URL, a sum and form fields given as name and value
 * string pairs.
 */
using System.Collections.Generic;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    public class MobileSelfInsuranceUMoneyPayment
    {
        public string Description { get; set; }
        public string Url { get; set; }
        public decimal Sum { get; set; }
        public Dictionary<string, string> FormData { get; set; }
    }
}
