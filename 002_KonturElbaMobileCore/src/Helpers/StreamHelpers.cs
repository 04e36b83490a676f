/*
 * Stream helpers for writing strings and byte arrays, rewinding, reading a stream to its end as
 * bytes or text, and copying with progress reports. Text defaults to
 * CoreHelpers.UTF8WithoutPreamble when writing and when reading.
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;

    public static class StreamHelpers
    {
        public static void WriteUTF8String(this Stream stream, string line)
        {
            stream.WriteString(line, CoreHelpers.UTF8WithoutPreamble);
        }

        public static void Write(this Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteString(this Stream stream, string line, Encoding encoding)
        {
            if (line == null)
            {
                // A null string writes nothing instead of failing.
                return;
            }

            stream.Write(encoding.GetBytes(line));
        }

        public static Stream SeekStartIfCan(this Stream stream)
        {
            // Null and non-seekable streams are returned unchanged, so callers cannot rely on the
            // position having been reset.
            if (stream != null && stream.CanSeek && stream.Position != 0)
                stream.Position = 0;
            return stream;
        }

        public static byte[] ReadToEnd(this Stream stream)
        {
            const int BufferSize = 1024;
            var buffer = new byte[BufferSize];
            using (var ms = new MemoryStream())
            {
                int read;
                do
                {
                    // Reads from the current position, not from the start. The final Read that
                    // returns 0 appends nothing and ends the loop.
                    read = stream.Read(buffer, 0, BufferSize);
                    ms.Write(buffer, 0, read);
                } while (read > 0);

                return ms.ToArray();
            }
        }

        public static string ReadString(this Stream stream, Encoding encoding = null)
        {
            var bytes = stream.ReadToEnd();
            return (encoding ?? CoreHelpers.UTF8WithoutPreamble).GetString(bytes, 0, bytes.Length);
        }

        public static async Task CopyToAsync(this Stream source, Stream destination, Action<double> progressPublisher, int bufferSize = 81920)
        {
            int totalBytesRead = 0;
            
            var buffer = new byte[bufferSize];

            while (true)
            {
                var bytesRead = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                if (bytesRead == 0)
                {
                    break;
                }
                
                totalBytesRead += bytesRead;
                // Reports the running total of bytes read, before that chunk is written. For
                // example, a 200000-byte source read in full 81920-byte chunks reports 81920,
                // 163840 and then 200000.
                progressPublisher?.Invoke(totalBytesRead);
                await destination.WriteAsync(buffer, 0, bytesRead).ConfigureAwait(false);
            }
        }
    }
}
