using System.Threading;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Synchronization
{
    public interface IServer
    {
        /// <summary>
        /// Queues the command and starts sending the queue.
        /// </summary>
        void Push(ISynchronizationCommand command);

        /// <summary>
        /// Sends the queued changes and downloads the server's updates.
        /// </summary>
        Task Pull(Api.Updates.ProgressPublisher progress = null);

        Task WaitForCompletion(ISynchronizationCommand command, CancellationToken cancelation);

        /// <summary>
        /// Waits until the running synchronization ends.
        /// </summary>
        Task WaitPullEnds();
    }
}
