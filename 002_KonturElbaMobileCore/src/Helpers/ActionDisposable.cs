/*
 * Adapts a delegate to IDisposable, so a using block or a returned handle runs that delegate when
 * disposed.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class ActionDisposable : IDisposable
    {
        public static readonly IDisposable Empty = new ActionDisposable(() => { });
        private readonly Action onDispose;

        public ActionDisposable(Action onDispose)
        {
            this.onDispose = onDispose;
        }

        public void Dispose()
        {
            // Runs the delegate on every call, so disposing twice runs it twice.
            onDispose();
        }
    }
}
