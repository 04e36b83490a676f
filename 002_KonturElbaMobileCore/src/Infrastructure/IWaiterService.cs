/*
 * An awaitable wait given in whole seconds.
 */
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    public interface IWaiterService
    {
        Task WaitSeconds(int seconds);
    }
}
