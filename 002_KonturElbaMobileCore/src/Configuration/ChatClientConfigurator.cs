using System;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Network;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.Core.Configuration
{
    public class ChatClientConfigurator : IServiceConfigurator<ChatClient>
    {
        private readonly INetworkAvailability networkAvailability;

        public ChatClientConfigurator(INetworkAvailability networkAvailability)
        {
            this.networkAvailability = networkAvailability;
        }

        public void Configure(ConfigurationContext context, ServiceConfigurationBuilder<ChatClient> builder)
        {
            // The client asks the network state through a plain delegate, answered by the platform's network availability.
            builder.Dependencies(new { networkIsAvailable = new Func<bool>(networkAvailability.IsAvailable) });
        }
    }
}
