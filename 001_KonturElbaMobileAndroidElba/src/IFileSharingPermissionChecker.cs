using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.AndroidElba
{
    /// <summary>
    /// Asks for the permission to read or write files in shared storage.
    /// </summary>
    public interface IFileSharingPermissionChecker
    {
        Task<CheckingResult> CanWriteFile();
        Task<CheckingResult> CanReadFile();
    }
}
