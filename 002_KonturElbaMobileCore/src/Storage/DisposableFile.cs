/*
 * Ties one app-private file to an object's lifetime: Create and Open give streams on the file, and
 * Dispose deletes it.
 */
using System;
using System.IO;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class DisposableFile : IDisposable
    {
        private readonly IFilesService filesService;
        private readonly string fileName;

        public DisposableFile(IFilesService filesService, string fileName)
        {
            this.filesService = filesService;
            this.fileName = fileName;
        }

        public void Dispose()
        {
            // Deletes the file rather than closing anything, so streams from Create or Open should
            // be finished first.
            filesService.Delete(fileName, FileStorageMode.AppPrivate);
        }

        public Stream Create() => filesService.Create(fileName, FileStorageMode.AppPrivate);

        public Stream Open() => filesService.Open(fileName, FileStorageMode.AppPrivate);
    }
}
