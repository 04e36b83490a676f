using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// Files of the device; each path is relative to the place the storage mode names.
    /// </summary>
    public interface IFilesService
    {
        /// <summary>
        /// Creates the file, or empties an existing one, and opens it for writing.
        /// </summary>
        Stream Create(string path, FileStorageMode mode);

        Stream Open(string path, FileStorageMode mode);
        bool Exist(string path, FileStorageMode mode);
        void Delete(string path, FileStorageMode mode);
        string GetFullName(string path, FileStorageMode mode);

        /// <summary>
        /// The size in bytes; 0 when the file does not exist.
        /// </summary>
        long GetFileSize(string path, FileStorageMode mode);

        /// <summary>
        /// Null when the file does not exist.
        /// </summary>
        DateTime? GetFileDateLastWriteTime(string path, FileStorageMode mode);

        /// <summary>
        /// The names of the files in the folder; empty when there is no such folder.
        /// </summary>
        IEnumerable<string> GetFilesList(string folder, FileStorageMode mode);

        void CreateDirectory(string path, FileStorageMode mode);

        /// <summary>
        /// Whether files may be written for sharing with other applications.
        /// </summary>
        Task<bool> CanShareFile();
    }
}
