/*
 * Runs an action with an ElbaSynchronizationContext installed as the current context, with
 * optional before and after hooks around it. The provider builds a new context for each call. Any
 * work posted to that context is queued by the base class and then run through the same wrapper,
 * so the hooks run again around each posted callback. For an async lambda passed as an Action, the
 * hooks wrap only the part that runs before the lambda first returns to the caller.
 */
using System;
using System.Threading;
using Kontur.Elba.Mobile.Core.Exceptions;

namespace Kontur.Elba.Mobile.Core.ModelBinding
{
    public class SynchronizationContextProvider : ISynchronizationContext
    {
        public void Execute(Action action, Action before = null, Action after = null)
        {
            var synchronizationContext = new ElbaSynchronizationContext(before, after);
            synchronizationContext.DoExecute(action);
        }
    }

    public class ElbaSynchronizationContext : SynchronizationContext
    {
        readonly Action before;
        readonly Action after;

        public ElbaSynchronizationContext(Action before, Action after)
        {
            this.before = before;
            this.after = after;
        }

        public void DoExecute(Action action)
        {
            var currentContext = Current;
            try
            {
                if (currentContext != this) SetSynchronizationContext(this);

                before?.Invoke();

                action.Invoke();
            }
            finally
            {
                after?.Invoke();

                // Runs in finally, so the thread gets back the context it had on entry even when
                // the action or a hook throws.
                if (Current != currentContext) SetSynchronizationContext(currentContext);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            // The base Post queues the callback to the thread pool. Wrapping it in DoExecute
            // installs this context on that thread and runs the hooks around the callback there
            // too.
            base.Post(localState => DoExecute(() => d(localState)), state);
        }
    }
}
