/*
 * Fluent builder that fills an HttpRequest and sends it through an executor. The With methods must
 * all be called before any Execute or Get call, because those methods send the same request
 * object. A raw body and files exclude each other, and GET requests may have neither. When no
 * cancellation token is given, a token from a private source that this class never cancels is
 * used, so such calls run uncancelled.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Serialization;

namespace Kontur.Elba.Mobile.Core.Network
{
    public class HttpRequestBuilder
    {
        readonly IHttpRequestExecutor executor;
        readonly HttpRequest request;
        /// <summary>
        /// Supplies the token for calls made without one. The builder never cancels it.
        /// </summary>
        readonly System.Threading.CancellationTokenSource fakeSource;

        public HttpRequestBuilder(IHttpRequestExecutor executor, string path, HttpMethod method)
        {
            this.executor = executor;
            fakeSource = new System.Threading.CancellationTokenSource();
            request = new HttpRequest
            {
                Method = method,
                Path = path,
            };
        }

        /// <summary>
        /// A null response gives default(T). The response is disposed after its content has been
        /// read and deserialised.
        /// </summary>
        public async Task<T> ExecuteAsync<T>(System.Threading.CancellationToken? cancellationToken = null)
        {
            using (var response = await GetResponseAsync(cancellationToken))
                return response == null ? default(T) : JsonSerializer.Deserialize<T>(await response.ReadContentAsStringAsync());
        }

        /// <summary>
        /// Sends the request and discards the response, disposing it if there is one.
        /// </summary>
        public async Task ExecuteAsync(System.Threading.CancellationToken? cancellationToken = null)
        {
            var response = await executor.ExecuteAsync(request, GetToken(cancellationToken));
            response?.Dispose();
        }

        /// <summary>
        /// Returns the response without disposing it, so the caller owns the response and must
        /// dispose it.
        /// </summary>
        public Task<ElbaHttpResponse> GetResponseAsync(System.Threading.CancellationToken? cancellationToken = null)
        {
            return executor.ExecuteAsync(request, GetToken(cancellationToken));
        }

        /// <summary>
        /// Copies the content into memory in 10240-byte chunks before the response is disposed. The
        /// returned stream is rewound to position 0, so the caller reads it from the start.
        /// </summary>
        public async Task<Stream> GetStreamAsync(System.Threading.CancellationToken? cancellationToken = null)
        {
            using (var response = await GetResponseAsync(cancellationToken))
            {
                if (response == null)
                    return null;
                var ms = new MemoryStream();
                var contentStream = await response.ReadContentAsStreamAsync();
                await contentStream.CopyToAsync(ms, 10240);
                ms.Position = 0;
                return ms;
            }
        }

        public HttpRequestBuilder WithBody(string body, Encoding encoding = null)
        {
            return WithBody((encoding ?? Encoding.UTF8).GetBytes(body));
        }

        /// <summary>
        /// The checks run in this order: the method first, then any files already set. A second
        /// body call replaces the first body.
        /// </summary>
        public HttpRequestBuilder WithBody(byte[] body)
        {
            if (request.Method == HttpMethod.GET)
                throw new System.InvalidOperationException("get requests must not have body");

            if (request.Files != null)
                throw new System.InvalidOperationException("request already have content");

            request.Body = body;
            return this;
        }

        public HttpRequestBuilder WithFiles(params HttpFile[] files)
        {
            if (request.Method == HttpMethod.GET)
                throw new System.InvalidOperationException("get requests must not have files");

            if (request.Body != null)
                throw new System.InvalidOperationException("request already have body content");

            request.Files = files;
            return this;
        }

        public HttpRequestBuilder WithCookie(string name, string value)
        {
            // Dictionary.Add throws on a repeated name, so each cookie, header or query name can
            // be added only once per builder.
            request.Cookies.Add(name, value);
            return this;
        }

        /// <summary>
        /// The string is encoded as UTF-8, because WithBody uses that encoding when none is given.
        /// A second call throws, because the Content-Type header is added with Add.
        /// </summary>
        public HttpRequestBuilder WithJsonBody<T>(T data)
        {
            return WithBody(JsonSerializer.Serialize(data))
                .WithHeader("Content-Type", MimeType.Json);
        }

        public HttpRequestBuilder WithHeader(string name, string value)
        {
            request.Headers.Add(name, value);

            return this;
        }

        public HttpRequestBuilder WithQuery(string name, string value)
        {
            request.Query.Add(name, value);
            return this;
        }

        /// <summary>
        /// A null id adds no header. SetHeader overwrites, so calling this again replaces the id
        /// instead of throwing.
        /// </summary>
        public HttpRequestBuilder WithOrganizationId(Guid? id)
        {
            if (id != null)
                request.SetHeader("ActiveOrganizationId", id.ToString());
            return this;
        }

        System.Threading.CancellationToken GetToken(System.Threading.CancellationToken? cancellationToken)
        {
            return cancellationToken ?? fakeSource.Token;
        }
    }
}
