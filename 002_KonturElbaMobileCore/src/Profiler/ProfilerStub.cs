/*
 * An IProfiler that measures nothing: every Step returns the same shared disposable, whose action
 * does nothing.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Profiler
{
    public class ProfilerStub : IProfiler
    {
        public IDisposable Step(string format, params object[] args)
        {
            return NullDisposable;
        }

        private static readonly IDisposable NullDisposable = new ActionDisposable(() => { });
    }
}
