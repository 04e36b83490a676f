/*
 * Pairs an attached file with a fresh Guid so that recognition-screen items can be matched by Id;
 * the file may be null.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Business.DocumentsRecognition
{
    public class DocumentRecognitionItem
    {
        public FileAttachResult File { get; }
        public Guid Id { get; }

        public DocumentRecognitionItem(FileAttachResult file)
        {
            File = file;
            Id = Guid.NewGuid();
        }
    }
}
