/*
 * Measures nested timed steps and writes each one's total and self time to debug output when the
 * step is disposed. The current step lives in the call context under one key. A new step becomes a
 * child of the step found there and then replaces it, and disposing puts the parent back. Self
 * time is the total minus the summed durations of the children at completion. Steps have to be
 * disposed innermost first for the parent chain kept in the context to stay right.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Profiler
{
    public class MicroProfiler : IProfiler
    {
        public MicroProfiler(ICallContext callContext)
        {
            this.callContext = callContext;
        }

        public IDisposable Step(string format, params object[] args)
        {
            var timing = StoreTiming(format, args);
            return new ActionDisposable(() =>
            {
                Debug.WriteLine(timing.Complete().ToString());
                // Putting the parent back makes the next Step a sibling of this one; for a root
                // step the key is cleared to null.
                callContext.Set(contextKey, timing.IsRoot ? null : timing.Parent);
            });
        }

        private StoredTiming StoreTiming(string format, object[] args)
        {
            var parent = callContext.GetOrDefault<StoredTiming>(contextKey);

            // The message is formatted once, when the step starts, and the stopwatch starts at the
            // same moment.
            var current = new StoredTiming(string.Format(format, args), Stopwatch.StartNew(), parent);
            // This throws when the parent has already completed; the exception comes from
            // AddChild.
            parent?.AddChild(current);
            callContext.Set(contextKey, current);
            return current;
        }

        private struct TimingResult
        {
            public string Message {private get; set; }
            public TimeSpan Total {private get; set;}
            public TimeSpan Self {private get; set;}

            public override string ToString()
            {
                return $"{Message}: Total: {Total} Self: {Self}";
            }
        }

        private class StoredTiming
        {
            private readonly object syncObject = new object();
            private readonly string Message;
            private readonly Stopwatch Stopwatch;
            public readonly StoredTiming Parent;

            private TimeSpan Duration;
            private List<StoredTiming> Children = new List<StoredTiming>();
            public bool IsRoot => Parent == null;

            public StoredTiming(string message, Stopwatch stopwatch, StoredTiming parent)
            {
                Message = message;
                Stopwatch = stopwatch;
                Parent = parent;
            }

            public TimingResult Complete()
            {
                List<StoredTiming> copy;
                lock (syncObject)
                {
                    Stopwatch.Stop();
                    Duration = Stopwatch.Elapsed;
                    copy = Children;
                    // Setting Children to null marks the timing as completed so that later
                    // AddChild calls throw. The lock keeps a concurrent AddChild from adding to
                    // the list being summed.
                    Children = null;
                }
                // A total of 100 ms with children of 30 and 50 ms gives self 20 ms. A child that
                // has not completed still has a Duration of zero and counts as nothing.
                var childrenTime = copy.Aggregate(TimeSpan.Zero, (span, storedTiming) => span + storedTiming.Duration);
                return new TimingResult {Message = Message, Total = Duration, Self = Duration - childrenTime };
            }

            public void AddChild(StoredTiming timing)
            {
                lock (syncObject)
                {
                    if (Children == null)
                        throw new InvalidOperationException("Attempted to add child to a completed timing");
                    Children.Add(timing);
                }
            }
        }

        private readonly ICallContext callContext;
        private const string contextKey = "CurrentTiming";
    }
}
