/*
 * Static diagnostic helpers. Measure runs the given action synchronously and returns the time a
 * Stopwatch recorded for it; any exception from the action propagates to the caller.
 */
namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    using System;
    using System.Diagnostics;

    public static class DiagLog
    {
        public static void Log(object message)
        {
        }

        public static void Error(object message, Exception exception)
        {
        }

        public static TimeSpan Measure(Action action)
        {
            Stopwatch sw = Stopwatch.StartNew();
            action();
            sw.Stop();
            return sw.Elapsed;
        }
    }
}
