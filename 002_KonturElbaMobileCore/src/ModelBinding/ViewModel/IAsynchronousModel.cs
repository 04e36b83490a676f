using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.ModelBinding.ViewModel
{
    /// <summary>
    /// A model that loads its data after its screen first appears (see AsynchronousModelInvoker).
    /// </summary>
    public interface IAsynchronousModel
    {
        Task<IActionResult> LoadDataAsync(CancellationToken? cancellationToken);
    }
}
