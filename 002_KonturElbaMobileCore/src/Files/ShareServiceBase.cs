/*
 * Manages a share_files folder in app-private storage. Names are sanitized and prefixed with that
 * folder, and files whose last write is more than five minutes old can be purged.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
 
namespace Kontur.Elba.Mobile.Core.Files
{
    public class ShareServiceBase
    {
        private const int OldSharedFilesLifetimeMinutes = 5;
        private const string ShareFilesFolder = "share_files";
 
        protected readonly IFilesService FilesService;
  
        public ShareServiceBase(IFilesService filesService)
        {
            FilesService = filesService;
        }
 
        protected void DeleteOldFiles()
        {
            var filesList = FilesService.GetFilesList(ShareFilesFolder, FileStorageMode.AppPrivate);
            foreach (var oldfile in filesList)
            {
                var fileName = GetFileNameWithShareFolder(oldfile);
                var lastWriteTime = FilesService.GetFileDateLastWriteTime(fileName, FileStorageMode.AppPrivate);
                // Files with no known write time are kept, and so is a file written exactly five
                // minutes ago.
                if (lastWriteTime != null && (DateTime.Now - lastWriteTime.Value) > TimeSpan.FromMinutes(OldSharedFilesLifetimeMinutes))
                    FilesService.Delete(fileName, FileStorageMode.AppPrivate);
            }
        }
 
        public static string GetFileNameWithShareFolder(string fileName)
        {
            // ClearFileName strips invalid characters and spaces before the folder is prepended.
            return ShareFilesFolder + "/" + FileHelpers.ClearFileName(fileName);
        }
    }
}
