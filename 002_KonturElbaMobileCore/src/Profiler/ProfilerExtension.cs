/*
 * Shortcuts over IProfiler.Step: one passes no format arguments, the other times a function and
 * returns its result. The using block closes the step even when the function throws.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Profiler
{
    public static class ProfilerExtension
    {
        public static IDisposable Step(this IProfiler profiler, string name)
        {
            return profiler.Step(name, Array.Empty<object>());
        }

        public static T Step<T>(this IProfiler profiler, string name, Func<T> action)
        {
            using (profiler.Step(name))
                return action();
        }
    }
}
