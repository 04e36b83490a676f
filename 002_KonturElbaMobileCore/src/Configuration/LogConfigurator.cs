using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using SimpleContainer;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.Core.Configuration
{
    public class LogConfigurator : IServiceConfigurator<ILog>
    {
        public void Configure(ConfigurationContext context, ServiceConfigurationBuilder<ILog> builder)
        {
            // Each resolution of ILog creates a Log named after the requesting type's formatted
            // name, or named "root" when there is no requesting type.
            builder.Bind((c, t) => c.Create<Log>(null, new { name = t == null ? "root" : t.FormatName() }), true);
        }
    }
}
