namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    public interface IHasher
    {
        /// <summary>
        /// The SHA-1 hash of the text.
        /// </summary>
        string GetSha1Hash(string text);
    }
}
