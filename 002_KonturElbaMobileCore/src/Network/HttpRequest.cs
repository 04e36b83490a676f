/*
 * Mutable description of one HTTP request: method, path, query, headers, cookies, and either a raw
 * body or files. The constructor creates the three dictionaries, and they cannot be replaced
 * afterwards. PathAndQuery joins the path and the query for sending.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Network
{
    public class HttpRequest
    {
        public HttpRequest()
        {
            Cookies = new Dictionary<string, string>();
            Headers = new Dictionary<string, string>();
            Query = new Dictionary<string, string>();
        }

        public string Path { get; set; }

        public string PathAndQuery
        {
            get
            {

                // With no query entries, the path is returned as it is, with no trailing '?'.
                if (!Query.Keys.Any())
                    return Path;

                return $"{Path}?{Query.ToQueryString()}";
            }
        }

        public HttpMethod Method { get; set; }

        public byte[] Body { get; set; }

        public HttpFile[] Files { get; set; }

        public IDictionary<string, string> Cookies { get; private set; }

        public IDictionary<string, string> Headers { get; private set; }

        public IDictionary<string, string> Query { get; private set; }

        /// <summary>
        /// Assigns by indexer, so a repeated name overwrites the earlier value instead of throwing.
        /// It returns this for chaining.
        /// </summary>
        public HttpRequest SetHeader(string name, string value)
        {
            Headers[name] = value;
            return this;
        }

        public void SetCookie(string name, string value)
        {
            Cookies[name] = value;
        }

        public CookieContainer CookieContainer { get; set; }
    }
}
