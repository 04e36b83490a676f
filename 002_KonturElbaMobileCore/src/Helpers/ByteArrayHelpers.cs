/*
 * Wraps a byte array in a MemoryStream that uses the array itself as its buffer.
 */
using System.IO;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class ByteArrayHelpers
    {
        public static Stream AsStream(this byte[] array)
        {
            return new MemoryStream(array);
        }
    }
}
