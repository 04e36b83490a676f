using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class KeyboardWaitHelper
    {
        private readonly object lockObject = new object();
        private DateTime lastMomentOfTextChange;
        private DateTime pressTime;

        /// <summary>
        /// Waits millisecondsDelay, then runs the action. If Timeout reports true after the wait,
        /// it returns NoActionResult instead.
        /// </summary>
        public async Task<IActionResult> Do(int millisecondsDelay, Func<Task<IActionResult>> action)
        {
            pressTime = DateTimeHelpers.Now;
            lock (lockObject)
                lastMomentOfTextChange = pressTime;
            await Task.Delay(millisecondsDelay);
            if (Timeout())
                return new NoActionResult();

            return await action();
        }

        public bool Timeout()
        {
            return lastMomentOfTextChange > pressTime;
        }
    }
}
