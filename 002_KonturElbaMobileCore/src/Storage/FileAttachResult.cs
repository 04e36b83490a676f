/*
 * Describes the outcome of a file-attach attempt as one of five statuses. The factory methods set
 * the status, the bytes and any error message, and the Is* properties test for each status.
 */
using System.IO;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class FileAttachResult
    {
        /// <summary>
        /// More100Mb is set only by FileIsLarge, and no size check happens in this type.
        /// </summary>
        public enum Status
        {
            Fail,
            Success,
            Cancelled,
            More100Mb,
            Empty
        }

        public string ErrorMessage { get; private set; }
        public string FileName { get; set; }
        public byte[] Bytes { get; private set; }
        public Status AttachStatus { get; private set; }

        /// <summary>
        /// Each read wraps Bytes in a new MemoryStream, so every caller starts at position zero.
        /// Only results built by Success carry bytes.
        /// </summary>
        public Stream Stream => new MemoryStream(Bytes);

        public bool IsSuccess => AttachStatus == Status.Success;
        public bool Cancelled => AttachStatus == Status.Cancelled;
        public bool IsFailed => AttachStatus == Status.Fail;
        public bool IsLarge => AttachStatus == Status.More100Mb;
        public bool IsEmpty => AttachStatus == Status.Empty;

        public static FileAttachResult Success(byte[] bytes, string fileName)
        {
            // A zero-length array counts as Empty, not Success. For example, Success(new byte[0],
            // "a.pdf") has IsSuccess false, IsEmpty true and an error message set.
            var status = bytes.Length == 0 ? Status.Empty : Status.Success;
            return new FileAttachResult
            {
                Bytes = bytes, AttachStatus = status, FileName = fileName,
                ErrorMessage = status == Status.Empty ? "Пустой файл" : null
            };
        }

        /// <summary>
        /// Reads the whole stream through SeekStartIfCan and ReadToEnd, then defers to the byte
        /// overload, so an empty stream also gives Empty.
        /// </summary>
        public static FileAttachResult Success(Stream stream, string fileName = null)
        {
            return Success(stream.SeekStartIfCan().ReadToEnd(), fileName);
        }

        /// <summary>
        /// Bytes and FileName stay null on failure, cancel and large results.
        /// </summary>
        public static FileAttachResult Fail(string message)
        {
            return new FileAttachResult { AttachStatus = Status.Fail, ErrorMessage = message };
        }

        public static FileAttachResult Cancel()
        {
            return new FileAttachResult { AttachStatus = Status.Cancelled };
        }

        public static FileAttachResult FileIsLarge()
        {
            return new FileAttachResult { AttachStatus = Status.More100Mb };
        }
    }
}
