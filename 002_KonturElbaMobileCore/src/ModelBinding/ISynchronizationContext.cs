/*
 * Runs an action, optionally wrapped by before and after actions.
 */
using System;

namespace Kontur.Elba.Mobile.Core.ModelBinding
{
    public interface ISynchronizationContext
    {
        void Execute(Action action, Action before = null, Action after = null);
    }
}
