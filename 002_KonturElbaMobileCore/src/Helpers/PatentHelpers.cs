/*
 * Counts and sums patent entries, reading either Cards or Patents depending on UseCards.
 */
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class PatentHelpers
    {
        public static int Count(this MobilePatents mobilePatents)
        {
            return mobilePatents.UseCards ? mobilePatents.Cards.Length : mobilePatents.Patents.Length;
        }
        
        /// <summary>
        /// Returns 0 when the chosen array is null, whereas Count reads Length directly and needs
        /// the array to exist.
        /// </summary>
        public static decimal IncomeSumSafe(this MobilePatents mobilePatents)
        {
            return (mobilePatents.UseCards
                ? mobilePatents.Cards?.Sum(x => x.Income)
                : mobilePatents.Patents?.Sum(x => x.Income)) ?? 0;
        }
    }
}
