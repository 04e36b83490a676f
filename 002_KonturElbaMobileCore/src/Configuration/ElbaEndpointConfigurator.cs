/*
 * Tells the container how to build ElbaEndpoint. The public Configure reads ElbaEndpointSettings
 * from the configuration context and passes them to the private overload. That overload supplies
 * the settings, the current API version and a client type as named dependencies. The client type
 * comes from the detected platform: AndroidNative on Android and IPhoneNative on any other
 * platform.
 */
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Infrastructure;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.Core.Configuration
{
    public class ElbaEndpointConfigurator : IServiceConfigurator<ElbaEndpoint>
    {
        private readonly ICurrentPlatformDetector currentPlatformDetector;
        private readonly ICurrentApiVersionProvider currentApiVersionProvider;

        public ElbaEndpointConfigurator(ICurrentPlatformDetector currentPlatformDetector,
            ICurrentApiVersionProvider currentApiVersionProvider)
        {
            this.currentPlatformDetector = currentPlatformDetector;
            this.currentApiVersionProvider = currentApiVersionProvider;
        }

        public void Configure(ConfigurationContext context,
            ServiceConfigurationBuilder<ElbaEndpoint> builder)
        {
            Configure(builder,
                context.Settings<ElbaEndpointSettings>());
        }

        private void Configure(ServiceConfigurationBuilder<ElbaEndpoint> containerConfiguration,
            ElbaEndpointSettings settings)
        {
            // The platform is detected once for each Configure call.
            var platform = currentPlatformDetector.GetPlatform();

            // The property names of this anonymous object are the names under which the container
            // is given these dependencies.
            containerConfiguration
                .Dependencies(new
                {
                    settings,
                    apiVersion = currentApiVersionProvider.ApiVersion,
                    clientType = platform == PlatformDetecting.MobilePlatform.Android ? ClientType.AndroidNative : ClientType.IPhoneNative
                });
        }
    }
}
