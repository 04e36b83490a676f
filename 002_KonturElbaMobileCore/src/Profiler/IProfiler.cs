using System;

namespace Kontur.Elba.Mobile.Core.Profiler
{
    /// <summary>
    /// Times named steps; a step lasts until the returned object is disposed. The arguments are
    /// not params here: a call with a name and a lambda must reach ProfilerExtension.Step, which
    /// returns the lambda's value, and a call with a name alone goes through the one-argument
    /// extension.
    /// </summary>
    public interface IProfiler
    {
        IDisposable Step(string format, object[] args);
    }
}
