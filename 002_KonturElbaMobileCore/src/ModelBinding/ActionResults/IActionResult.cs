namespace Kontur.Elba.Mobile.Core.ModelBinding.ActionResults
{
    /// <summary>
    /// What a view model action asks the UI to do next; each kind is carried out by its
    /// IActionResultExecutor.
    /// </summary>
    public interface IActionResult
    {
    }
}
