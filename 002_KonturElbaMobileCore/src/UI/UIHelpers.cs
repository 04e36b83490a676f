/*
 * Animates a money amount from an old value to a new one in small timed steps, debounced so only
 * the latest call animates. Each call stamps the shared lastMomentOfTextChange, waits 200 ms, and
 * returns early if a later call has stamped a newer time. Otherwise it feeds intermediate values
 * to the callback and finally the exact target.
 */
using System;
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.UI
{
    public static class UIHelpers
    {
        #region CashMachineEffect

        private static readonly object lockObject = new object();
        private static DateTime lastMomentOfTextChange;

        private const int PAUSE_BEFORE_UPDATE = 5;

        public static async Task<IActionResult> CashMachineEffect(Action<decimal> somethingMethod, decimal amountMoney, decimal oldValueAmountMoney, int animationDuration = 450)
        {
            var pressTime = Helpers.DateTimeHelpers.Now;
            lock (lockObject)
            {
                lastMomentOfTextChange = pressTime;
            }

            await Task.Delay(200).ConfigureAwait(false);
            if (lastMomentOfTextChange > pressTime)
            {
                return new NoActionResult();
            }

            decimal dif = amountMoney - oldValueAmountMoney;
            // The step count is animationDuration / 5 in integer math. The default 450 gives 90
            // steps, so going from 100 to 190 moves by 1 each step. A duration below 5 gives zero
            // steps, and this division then throws.
            decimal addend = dif / (animationDuration / PAUSE_BEFORE_UPDATE);
            decimal absoluteDif = Math.Abs(dif);

            while (absoluteDif > 0)
            {
                await Task.Delay(PAUSE_BEFORE_UPDATE).ConfigureAwait(false);
                oldValueAmountMoney = oldValueAmountMoney + addend;
                somethingMethod(oldValueAmountMoney);
                absoluteDif = absoluteDif - Math.Abs(addend);
            }

            somethingMethod(amountMoney);

            return new NoActionResult();
        }

        #endregion
    }
}
