/*
 * Waits asynchronously for a whole number of seconds by converting them to milliseconds for
 * Task.Delay.
 */
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    public class WaiterService : IWaiterService
    {
        public Task WaitSeconds(int seconds)
        {
            return Task.Delay(1000 * seconds);
        }
    }
}
