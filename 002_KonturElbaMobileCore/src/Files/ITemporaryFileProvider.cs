using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Files
{
    public interface ITemporaryFileProvider
    {
        /// <summary>
        /// A new app-private file, deleted when the result is disposed.
        /// </summary>
        DisposableFile CreateFile();
    }
}
