/*
 * Read-only holder of a link string with a start and a length, created only inside this assembly
 * through the internal constructor.
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class HyperlinkLabelLink
    {
        internal HyperlinkLabelLink(string link, int start, int length)
        {
            Link = link;
            Start = start;
            Length = length;
        }

        public string Link { get; }
        public int Start { get; }
        public int Length { get; }
    }
}
