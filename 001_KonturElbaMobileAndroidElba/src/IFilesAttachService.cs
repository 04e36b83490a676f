using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.AndroidElba
{
    /// <summary>
    /// Lets the user pick a file or an image, or take a photo, and hands back what was chosen.
    /// </summary>
    public interface IFilesAttachService
    {
        Task<FileAttachResult> AttachImage();
        Task<FileAttachResult> AttachFile(FileAttachFileType[] fileTypes);
        Task<FileAttachResult> AttachCameraPhoto();
    }
}
