/*
 * Binds IProfiler according to the configuration profile and ProfilerSettings. Under
 * ProductionProfile every consumer gets the single shared ProfilerStub. Otherwise each resolution
 * checks the Enabled setting. When it is off, the consumer gets the stub. When it is on, the
 * consumer gets a ProfilerWrapper around the container's MicroProfiler that puts the requesting
 * type's name in front of each step name.
 */
using System;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Profiler;
using SimpleContainer;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.Core.Configuration
{
    public class ProfilerConfigurator : IServiceConfigurator<IProfiler>
    {
        private static readonly IProfiler Null
            = new ProfilerStub();

        public void Configure(ConfigurationContext context, ServiceConfigurationBuilder<IProfiler> builder)
        {
            // The flag is read once at configuration time and captured by the binding below.
            var enabled = context.Settings<ProfilerSettings>().Enabled;

            if (context.ProfileIs<ProductionProfile>())
            {
                builder.Bind(Null, true);
                return;
            }

            builder
                .Bind((c, type) =>
                {
                    var callingType = type == null ? "root" : type.FormatName();

                    if (!enabled){return Null;}

                    IProfiler result = new ProfilerWrapper(callingType, c.Get<MicroProfiler>());

                    return result;
                }, true);
        }

        private class ProfilerWrapper : IProfiler
        {
            private readonly string callingType;
            private readonly IProfiler profiler;

            public ProfilerWrapper(string callingType, IProfiler profiler)
            {
                this.callingType = callingType;
                this.profiler = profiler;
            }

            public IDisposable Step(string format, params object[] args)
            {
                // The message is formatted here and passed with no arguments: with no calling
                // type, format "load {0}" and argument 3, the step is named "root load 3".
                return profiler.Step($"{callingType} {string.Format(format, args)}", Array.Empty<object>());
            }
        }
    }

    public class ProfilerSettings
    {
        public bool Enabled { get; set; }
    }
}
