/*
 * Tells the container to build IndexFactory with typeof(Entity) as its entityType dependency, so
 * the factory is handed the Entity base type.
 */
using Kontur.Elba.Mobile.Core.Storage;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.Core.Configuration
{
    public class IndexFactoryConfigurator : IServiceConfigurator<IndexFactory>
    {
        public void Configure(ConfigurationContext context, ServiceConfigurationBuilder<IndexFactory> builder)
        {
            builder.Dependencies(new { entityType = typeof(Entity) });
        }
    }
}
