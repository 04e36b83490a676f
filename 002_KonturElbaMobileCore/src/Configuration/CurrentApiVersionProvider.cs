/*
 * Takes the highest MobileApiVersion member other than Current and exposes it as ApiVersion; the
 * value is computed once, in the constructor.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;

namespace Kontur.Elba.Mobile.Core.Configuration
{
    public class CurrentApiVersionProvider : ICurrentApiVersionProvider
    {
        public MobileApiVersion ApiVersion { get; private set; }
        
        public CurrentApiVersionProvider()
        {
            // Current is left out so a concrete version is chosen; Max throws if the enum has no
            // other member.
            ApiVersion = Enum.GetValues(typeof(MobileApiVersion))
                .Cast<MobileApiVersion>()
                .Where(x => x != MobileApiVersion.Current).Max();
        }
    }
}
