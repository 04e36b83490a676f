using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class KeyboardWaitHelper
    {
        private readonly object lockObject = new object();
        private DateTime lastMomentOfTextChange;
        // Each call of Do and the action it runs see their own press time.
        private readonly AsyncLocal<DateTime> pressTime = new AsyncLocal<DateTime>();

        /// <summary>
        /// Waits millisecondsDelay, then runs the action. If Timeout reports true after the wait,
        /// it returns NoActionResult instead.
        /// </summary>
        public async Task<IActionResult> Do(int millisecondsDelay, Func<Task<IActionResult>> action)
        {
            pressTime.Value = DateTimeHelpers.Now;
            lock (lockObject)
                lastMomentOfTextChange = pressTime.Value;
            await Task.Delay(millisecondsDelay);
            if (Timeout())
                return new NoActionResult();

            return await action();
        }

        /// <summary>
        /// True when a later call of Do started after the one this code runs in.
        /// </summary>
        public bool Timeout()
        {
            return lastMomentOfTextChange > pressTime.Value;
        }
    }
}
