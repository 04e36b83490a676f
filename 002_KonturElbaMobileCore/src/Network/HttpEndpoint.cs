/*
 * Holds the parts of a server address and renders them back into URL strings. GetBaseServerUrl
 * gives scheme, host and any port other than 80. GetUrl adds the base path after that with its
 * slashes normalised, and FromUri fills all four parts from a parsed Uri.
 */
using System;
using System.Linq;
using System.Text;

namespace Kontur.Elba.Mobile.Core.Network
{
    public class HttpEndpoint
    {
        public string Protocol { get; set; }

        public string Host { get; set; }

        public int? Port { get; set; }

        public string Base { get; set; }

        public static HttpEndpoint FromUri(Uri uri)
        {
            return new HttpEndpoint()
            {
                Host = uri.Host,
                Protocol = uri.Scheme,
                Base = uri.LocalPath,
                Port = uri.Port
            };
        }

        public string BasePath => $"{Protocol}://{Host}";

        public string GetBaseServerUrl()
        {
            var url = new StringBuilder();

            url.Append($"{Protocol}://{Host}");
            // A null port or port 80 is omitted. Here the port is followed by a slash, so the base
            // URL ends in a slash only when a port is written.
            if (Port != null && Port.Equals(80) == false)
                url.AppendFormat(":{0}/", Port);
            return url.ToString();
        }

        public string GetUrl()
        {
            var url = new StringBuilder();

            url.Append($"{Protocol}://{Host}");
            if (Port != null && Port.Equals(80) == false)
                url.AppendFormat(":{0}", Port);
            // Surrounding slashes are trimmed and one slash is added, so a Base of "/api/v1/" is
            // appended as "/api/v1".
            if (!string.IsNullOrEmpty(Base))
                url.AppendFormat("/{0}", Base.Trim('/'));
            return url.ToString();
        }
    }
}
