/*
 * Pairs a file's raw bytes with an optional name; both are set once in the constructor and are
 * read-only afterwards.
 */
namespace Kontur.Elba.Mobile.Core.Network
{
    public class HttpFile
    {
        public HttpFile(byte[] content, string name = null)
        {
            Content = content;
            Name = name;
        }

        public byte[] Content { get; private set; }
        public string Name { get; private set; }
    }
}
