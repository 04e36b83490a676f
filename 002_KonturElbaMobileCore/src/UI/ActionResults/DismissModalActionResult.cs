/*
 * Marker result with no data that asks for a modal to be dismissed.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class DismissModalActionResult : IActionResult { }
}
