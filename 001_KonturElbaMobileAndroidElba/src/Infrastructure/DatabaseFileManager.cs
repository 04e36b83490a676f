using System.IO;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    /// <summary>
    /// The database is one file in the application's private files.
    /// </summary>
    public class DatabaseFileManager : IDatabaseFileManager
    {
        private const string DatabaseFileName = "database.db3";

        private readonly IFilesService filesService;

        public DatabaseFileManager(IFilesService filesService)
        {
            this.filesService = filesService;
        }

        public string FullFileName => filesService.GetFullName(DatabaseFileName, FileStorageMode.AppPrivate);

        public bool Exist => filesService.Exist(DatabaseFileName, FileStorageMode.AppPrivate);

        /// <summary>
        /// The file stays open for the database's own connection while it is read.
        /// </summary>
        public Stream OpenReadStream()
        {
            return new FileStream(FullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
    }
}
