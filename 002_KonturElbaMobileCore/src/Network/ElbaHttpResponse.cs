/*
 * Wraps an HTTP response together with the cookie container used for the request, giving callers
 * one surface for status, headers, body, a download file name and cookies. An HttpClient response
 * is stored as is. An HttpWebResponse is first converted into an HttpResponseMessage whose body
 * streams from the web response. Cookies are read from the container for the request URI, not from
 * the response headers, and disposing the wrapper disposes the underlying message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Network
{
    public class ElbaHttpResponse : IDisposable
    {
        public ElbaHttpResponse(HttpResponseMessage httpResponseMessage, CookieContainer cookieContainer)
        {
            this.httpResponseMessage = httpResponseMessage;
            this.cookieContainer = cookieContainer;
        }

        public ElbaHttpResponse(HttpWebResponse webResponse, CookieContainer cookieContainer)
        {
            // Only GET maps to HttpMethod.Get; any other method on the web response, such as PUT
            // or DELETE, is recorded as Post. The request message is built here so that RequestUri
            // also works for converted responses.
            httpResponseMessage = new HttpResponseMessage(webResponse.StatusCode)
            {
                Content = new StreamContent(webResponse.GetResponseStream()),
                RequestMessage = new HttpRequestMessage(
                    webResponse.Method == "GET" ? System.Net.Http.HttpMethod.Get : System.Net.Http.HttpMethod.Post,
                    webResponse.ResponseUri)
            };
            foreach (var key in webResponse.Headers.AllKeys)
            {
                // Headers that response headers reject, such as Content-Type or
                // Content-Disposition, fall back to the content headers, which is where
                // GetContentDisposition looks for them.
                if (!httpResponseMessage.Headers.TryAddWithoutValidation(key, webResponse.Headers[key]))
                    httpResponseMessage.Content.Headers.TryAddWithoutValidation(key, webResponse.Headers[key]);
            }
            this.cookieContainer = cookieContainer;
        }

        private string GetContentDisposition()
        {
            IEnumerable<string> values;
            // Only content headers are searched; the first value is returned, or null when the
            // header is absent.
            if (!httpResponseMessage.Content.Headers.TryGetValues("Content-Disposition", out values))
                return null;
            return values.FirstOrDefault();
        }

        public string GetFileNameFromContentDisposition()
        {
            // A missing header gives null, and so does any exception while parsing, so a malformed
            // header also yields null instead of throwing.
            try
            {
                var contentDispositionString = GetContentDisposition();
                if (contentDispositionString.IsFilled())
                {
                    var contentDisposition = ContentDispositionHeaderValue.Parse(contentDispositionString);
                    // FileNameStar is used when filled. Otherwise the plain file name is
                    // URL-decoded and its quotes trimmed: a raw value of "a%20b.pdf" in quotes
                    // becomes a b.pdf.
                    return contentDisposition.FileNameStar.IsFilled()
                               ? contentDisposition.FileNameStar
                               : WebUtility.UrlDecode(contentDisposition.FileName).Trim('"');
                }
            }
            catch
            {
            }
            return null;
        }

        public async Task<Stream> ReadContentAsStreamAsync()
        {
            var content = httpResponseMessage.Content;
            return await content.ReadAsStreamAsync();
        }

        public async Task<string> ReadContentAsStringAsync()
        {
            var content = httpResponseMessage.Content;
            return await content.ReadAsStringAsync();
        }

        public bool ContainsHeader(string key)
        {
            // Only response headers are checked, so a header that the converting constructor
            // placed among content headers is not found here, nor by GetHeader or GetHeaders.
            return httpResponseMessage.Headers.Contains(key);
        }

        public string GetHeader(string key)
        {
            if (httpResponseMessage.Headers.Contains(key))
                return httpResponseMessage.Headers.GetValues(key).FirstOrDefault();
            return null;
        }

        public KeyValuePair<string, IEnumerable<string>>[] GetHeaders()
        {
            return httpResponseMessage.Headers.ToArray();
        }

        public HttpStatusCode StatusCode => httpResponseMessage.StatusCode;
        public Uri RequestUri => httpResponseMessage.RequestMessage.RequestUri;

        public void Dispose()
        {
            httpResponseMessage.Dispose();
        }

        public string GetCookie(string key)
        {
            // Only container cookies that match the request URI are seen, so a cookie stored for
            // another domain or path gives null.
            return cookieContainer.GetCookies(RequestUri).GetCookieValueOrNull(key);
        }

        private readonly HttpResponseMessage httpResponseMessage;
        private readonly CookieContainer cookieContainer;
    }
}
