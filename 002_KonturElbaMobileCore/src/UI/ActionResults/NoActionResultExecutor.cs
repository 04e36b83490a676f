/*
 * Handles NoActionResult by doing nothing.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class NoActionResultExecutor : IActionResultExecutor<NoActionResult>
    {
        public void Execute(NoActionResult actionResult) { }
    }
}
