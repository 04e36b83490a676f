using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Synchronization
{
    /// <summary>
    /// Sends one kind of queued command to the server.
    /// </summary>
    public interface ISynchronizationCommandHandler<T> where T : ISynchronizationCommand
    {
        Task Execute(T command);
    }
}
