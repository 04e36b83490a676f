using System;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile;
using SimpleContainer;

namespace Kontur.Elba.Mobile.Core.Shared
{
    public static class ContainerFactory
    {
        /// <summary>
        /// Settings come from the embedded settings file, the section named after the settings type
        /// without "Settings", except the endpoint, which is the one given. The profile named
        /// "Production" there is the production profile, any other is the debug one.
        /// </summary>
        public static IContainer Create(ApplicationConfiguration configuration, ElbaEndpointSettings endpointSettings)
        {
            var profileType = ResourceSettingsLoader.Instance.Get<string>("Profile") == "Production"
                ? typeof(ProductionProfile)
                : typeof(DebugProfile);
            Func<Type, string, object> settings = (type, key) => type == typeof(ElbaEndpointSettings)
                ? endpointSettings
                : ResourceSettingsLoader.Instance.Get(type, key);
            return new Container(configuration.Types, settings, profileType, new CurrentProfile(profileType));
        }
    }
}
