using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.UI.Dialogs
{
    /// <summary>
    /// The platform's picker of images and files to attach.
    /// </summary>
    public interface IImagesMultiselect
    {
        void Show(Func<FileAttachResult[], IActionResult> attachCallback, ImagesMultiselectOptions options);

        Task<IActionResult> ShowAsync(Func<FileAttachResult[], IActionResult> attachCallback, ImagesMultiselectOptions options);
    }
}
