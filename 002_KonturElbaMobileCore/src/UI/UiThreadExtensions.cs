/*
 * Adapts the callback-style IUiThread.Invoke to tasks and return values. The async variants
 * complete a TaskCompletionSource from inside the delegate, passing either the result or the
 * thrown exception to whoever awaits the task.
 */
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.UI
{
    public static class UiThreadExtensions
    {
        public static Task<T> InvokeAsync<T>(this IUiThread uiThread, System.Func<T> action)
        {
            var tcs = new TaskCompletionSource<T>();
            uiThread.Invoke(() =>
            {
                try
                {
                    tcs.SetResult(action());
                }
                catch (System.Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        public static Task InvokeAsync(this IUiThread uiThread, System.Action action)
        {
            var tcs = new TaskCompletionSource<bool>();
            uiThread.Invoke(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (System.Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Returns whatever the delegate had stored by the time Invoke returned. If Invoke has not
        /// run the delegate by then, default(T) is returned, and an exception from action is not
        /// captured here.
        /// </summary>
        public static T InvokeWithResult<T>(this IUiThread uiThread, System.Func<T> action)
        {
            T result = default(T);
            uiThread.Invoke(() =>
            {
                result = action();
            });
            return result;
        }
    }
}
