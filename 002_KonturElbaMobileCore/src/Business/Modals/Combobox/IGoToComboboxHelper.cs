using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
    /// <summary>
    /// Opens the platform's combobox screen for the given items and hands the choice to the
    /// callback.
    /// </summary>
    public interface IGoToComboboxHelper
    {
        Task<IActionResult> GoToCombobox<TData>(ComboboxViewModelInputData<TData> input, Action<ComboboxResult<TData>> callback);
    }
}
