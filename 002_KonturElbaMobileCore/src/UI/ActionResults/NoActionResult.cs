/*
 * Result that does nothing; Instance is a shared copy, but other code also creates new ones.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class NoActionResult : IActionResult
    {
        public static readonly NoActionResult Instance = new NoActionResult();
    }
}
