/*
 * Carries out an action result of type T, returning nothing.
 */
namespace Kontur.Elba.Mobile.Core.ModelBinding.ActionResults
{
    public interface IActionResultExecutor<T>
    {
        void Execute(T actionResult);
    }
}
