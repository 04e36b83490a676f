/*
 * Adapts events that carry a value to ModelBinder's parameterless BindAction overloads. Each
 * wrapper subscribes to the event, stores the event value in a captured variable and then fires
 * the binder's callback. That callback reads the value back and passes it to the user callback.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Binding
{
    public static class ModelBinderExtensions
    {
        public static void BindAction<T>(this ModelBinder binder, Action<Action<T>> subscribeAction, Func<T, Task<IActionResult>> callback)
        {
            // One variable per binding, shared by all raisings of the event. It holds the most
            // recent value and starts at default(T).
            T closure = default(T);
            Action<Action> subscribeAction2 = binderCallback =>
            {
                subscribeAction((T value) =>
                {
                    closure = value;
                    binderCallback();
                });
            };
            binder.BindAction(subscribeAction2, () => callback(closure));
        }

        public static void BindAction<T>(this ModelBinder binder, Action<Action<T>> subscribeAction, Func<T, IActionResult> callback)
        {
            T closure = default(T);
            Action<Action> subscribeAction2 = binderCallback =>
            {
                subscribeAction((T value) =>
                {
                    closure = value;
                    binderCallback();
                });
            };
            binder.BindAction(subscribeAction2, () => callback(closure));
        }

        /// <summary>
        /// A void callback is wrapped to return NoActionResult. Dispatching it therefore needs an
        /// invoker registered for NoActionResult in ActionResultExecutor, or Execute throws.
        /// </summary>
        public static void BindAction<T>(this ModelBinder binder, Action<Action<T>> subscribeAction, Action<T> callback)
        {
            binder.BindAction(subscribeAction, item =>
            {
                callback(item);
                return new NoActionResult();
            });
        }
    }
}
