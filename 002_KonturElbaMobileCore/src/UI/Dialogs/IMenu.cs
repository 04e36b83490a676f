using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.Dialogs
{
    /// <summary>
    /// The platform's menu (action sheet) dialog.
    /// </summary>
    public interface IMenu
    {
        Task<IActionResult> ShowAsync(string title, MenuItem[] items, bool canCancel);

        void Show(string title, MenuItem[] items, bool canCancel);
    }
}
