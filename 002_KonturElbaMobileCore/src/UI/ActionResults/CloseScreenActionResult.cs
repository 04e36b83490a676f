/*
 * Marker result with no data that asks for a screen close.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class CloseScreenActionResult : IActionResult { }
}
