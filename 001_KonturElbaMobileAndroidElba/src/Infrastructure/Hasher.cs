using System.Security.Cryptography;
using System.Text;
using Kontur.Elba.Mobile.Core.Infrastructure;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class Hasher : IHasher
    {
        /// <summary>
        /// The SHA-1 of the UTF-8 bytes of the text, as 40 lower-case hex digits.
        /// </summary>
        public string GetSha1Hash(string text)
        {
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(text));
                var result = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    result.Append(b.ToString("x2"));
                return result.ToString();
            }
        }
    }
}
