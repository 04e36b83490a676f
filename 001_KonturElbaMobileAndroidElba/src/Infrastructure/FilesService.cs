/*
 * Maps relative paths onto the application's private files folder or, for the external mode, its
 * folder on shared storage, and runs plain System.IO operations there. Every member builds its
 * full path through GetFullName, so the folder is looked up again on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    /// <summary>
    /// Files of the application: the private modes live in its files folder, the external mode in
    /// its folder on shared storage. A path that is already absolute is taken as it is.
    /// </summary>
    public class FilesService : IFilesService
    {
        private readonly IFileSharingPermissionChecker fileSharingPermissionChecker;

        public FilesService(IFileSharingPermissionChecker fileSharingPermissionChecker)
        {
            this.fileSharingPermissionChecker = fileSharingPermissionChecker;
        }

        public Stream Create(string path, FileStorageMode mode)
        {
            var fullName = GetFullName(path, mode);
            // Parent folders are created first, so nested paths work; File.Create overwrites a
            // file that already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(fullName));
            return File.Create(fullName);
        }

        public Stream Open(string path, FileStorageMode mode)
        {
            return File.OpenRead(GetFullName(path, mode));
        }

        public bool Exist(string path, FileStorageMode mode)
        {
            return File.Exists(GetFullName(path, mode));
        }

        public void Delete(string path, FileStorageMode mode)
        {
            File.Delete(GetFullName(path, mode));
        }

        public string GetFullName(string path, FileStorageMode mode)
        {
            return Path.Combine(GetFolder(mode), path);
        }

        public long GetFileSize(string path, FileStorageMode mode)
        {
            var file = new FileInfo(GetFullName(path, mode));
            // A missing file reports a size of 0, the same as an empty one.
            return file.Exists ? file.Length : 0;
        }

        public DateTime? GetFileDateLastWriteTime(string path, FileStorageMode mode)
        {
            var fullName = GetFullName(path, mode);
            // A missing file gives null; the time is local time.
            return File.Exists(fullName) ? File.GetLastWriteTime(fullName) : (DateTime?) null;
        }

        public IEnumerable<string> GetFilesList(string folder, FileStorageMode mode)
        {
            var fullName = GetFullName(folder, mode);
            // Only file names are returned, without their folder and without subfolders; a missing
            // folder gives an empty list.
            return Directory.Exists(fullName)
                ? Directory.GetFiles(fullName).Select(Path.GetFileName).ToArray()
                : new string[0];
        }

        public void CreateDirectory(string path, FileStorageMode mode)
        {
            Directory.CreateDirectory(GetFullName(path, mode));
        }

        /// <summary>
        /// Files for other applications need the permission to write to storage.
        /// </summary>
        public async Task<bool> CanShareFile()
        {
            // True only when the checker answers Success; any other result counts as not allowed.
            return await fileSharingPermissionChecker.CanWriteFile() == CheckingResult.Success;
        }

        private static string GetFolder(FileStorageMode mode)
        {
            // Every mode other than External maps to the private files folder.
            switch (mode)
            {
                case FileStorageMode.External:
                    return Application.Context.GetExternalFilesDir(null).AbsolutePath;
                default:
                    return Application.Context.FilesDir.AbsolutePath;
            }
        }
    }
}
