/*
 * Maps each attachment file-type category to the file extensions it accepts, written without a
 * leading dot.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public static class FileAttachFileTypeExtensions
    {
        public static IEnumerable<string> GetExtensions(this FileAttachFileType fileAttachFileType)
        {
            switch (fileAttachFileType)
            {
                case FileAttachFileType.Images:
                    // The image list comes from StringHelpers and is not spelled out here.
                    return StringHelpers.ImageExtensions;
                case FileAttachFileType.Pdf:
                    return new[] { "pdf" };
                case FileAttachFileType.Doc:
                    return new[] { "doc", "docx" };
                case FileAttachFileType.Archives:
                    return new[] { "zip", "rar" };
                default:
                    // Any enum value without a case throws, so a new category needs its own case
                    // here.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
