/*
 * Empty IProfile type; ProfilerConfigurator checks for it in order to bind the no-op profiler.
 */
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile
{
    public class ProductionProfile : IProfile
    {
    }
}
