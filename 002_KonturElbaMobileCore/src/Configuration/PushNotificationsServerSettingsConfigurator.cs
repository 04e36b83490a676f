/*
 * Registers the PushNotificationsServerSettings section from configuration as the container's
 * instance of that type, so consumers get the configured values directly.
 */
using Kontur.Elba.Mobile.Core.PushNotifications;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.Core.Configuration
{
    public class PushNotificationsServerSettingsConfigurator: IServiceConfigurator<PushNotificationsServerSettings>
    {
        public void Configure(ConfigurationContext context, ServiceConfigurationBuilder<PushNotificationsServerSettings> builder)
        {
            builder.Bind(context.Settings<PushNotificationsServerSettings>());
        }
    }
}
