/*
 * Hands out DisposableFile instances backed by the files service, each under a new Guid-based name
 * ending in _tmp.data.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
 
namespace Kontur.Elba.Mobile.Core.Files
{
    public class TemporaryFileProvider : ITemporaryFileProvider
    {
        private readonly IFilesService filesService;
 
        public TemporaryFileProvider(IFilesService filesService)
        {
            this.filesService = filesService;
        }
 
        public DisposableFile CreateFile()
        {
            return new DisposableFile(filesService, Guid.NewGuid() + "_tmp.data");
        }
    }
}
