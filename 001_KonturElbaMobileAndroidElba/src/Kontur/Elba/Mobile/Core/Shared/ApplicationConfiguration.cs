using System;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;

namespace Kontur.Elba.Mobile.Core.Shared
{
    /// <summary>
    /// The types the container is built over: those of the assembly holding the anchor type, of the
    /// core and of the data contracts.
    /// </summary>
    public class ApplicationConfiguration
    {
        public Type[] Types { get; private set; }

        public static ApplicationConfiguration Create(Type anchorType)
        {
            var assemblies = new[] { anchorType.Assembly, typeof(Gateway).Assembly, typeof(MobileApiVersion).Assembly }
                .Distinct();
            return new ApplicationConfiguration
            {
                Types = assemblies.SelectMany(x => x.GetTypes()).ToArray()
            };
        }
    }
}
