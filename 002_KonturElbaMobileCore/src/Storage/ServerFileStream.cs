/*
 * Mutable holder for a file stream, its server id and its name.
 */
using System;
using System.IO;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class ServerFileStream
    {
        public Stream Stream { get; set; }
        public Guid ServerFileId { get; set; }
        public string FileName { get; set; }
    }
}
