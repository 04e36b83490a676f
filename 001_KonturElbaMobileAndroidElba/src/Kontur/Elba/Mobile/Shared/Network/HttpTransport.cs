/*
 * Sends one request per call through a new Android handler and HttpClient. It maps the core
 * request's path, cookies, body, files, headers and GET/POST choice onto an HttpRequestMessage and
 * wraps the reply in ElbaHttpResponse. Network availability is checked up front only before the
 * first request. After that it is checked when transport exceptions occur, turning them into
 * NetworkUnavailableException. Losing the network during a send cancels it through a linked token.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Network;
using Net = System.Net;

namespace Kontur.Elba.Mobile.Shared.Network
{
    public class HttpTransport : IHttpTransport, IHttpRequestExecutor
    {
        private readonly INetworkAvailability networkAvailability;
        private readonly HttpEndpoint httpEndpoint;
        /// <summary>
        /// Set before sending, so every later call skips the up-front availability check even if
        /// the first send failed.
        /// </summary>
        private bool firstRequestComplete;
        private readonly Func<ILog> logActivator;
        private ILog logger;

        public HttpTransport(
            INetworkAvailability networkAvailability,
            HttpEndpoint httpEndpoint,
            Func<ILog> logActivator)
        {
            this.networkAvailability = networkAvailability;
            this.httpEndpoint = httpEndpoint;
            this.logActivator = logActivator;
        }

        public async Task<ElbaHttpResponse> ExecuteAsync(HttpRequest request, CancellationToken cancellationToken)
        {
            if (!firstRequestComplete && !networkAvailability.IsAvailable())
                throw new NetworkUnavailableException();

            firstRequestComplete = true;

            var url = new Uri(httpEndpoint.GetUrl() + "/" + request.PathAndQuery.TrimStart('/'));

            // The same container goes into ElbaHttpResponse, so the caller sees response cookies
            // even when the request supplied none.
            var cookieContainer = request.CookieContainer ?? new CookieContainer();

            var httpHandler = new global::Xamarin.Android.Net.AndroidClientHandler()
            {
                // Redirects are not followed, so a 3xx reply comes back as the response.
                AutomaticDecompression = Net.DecompressionMethods.Deflate | Net.DecompressionMethods.GZip,
                AllowAutoRedirect = false,
                MaxAutomaticRedirections = 5,
                CookieContainer = cookieContainer
            };

            // Request cookies are scoped to BasePath rather than the request URL, and they are
            // added to a caller-supplied container too.
            foreach (var pair in request.Cookies)
                httpHandler.CookieContainer.Add(new Uri(httpEndpoint.BasePath), new Net.Cookie(pair.Key, pair.Value));

            var client = new HttpClient(httpHandler);

            var message = new HttpRequestMessage() {
                RequestUri = url,
                Method = request.Method == Kontur.Elba.Mobile.Core.Network.HttpMethod.Get
                    ? System.Net.Http.HttpMethod.Get
                    : System.Net.Http.HttpMethod.Post
            };

            if (request.Body != null)
                message.Content = new ByteArrayContent(request.Body);

            // Multipart content replaces any raw body set above.
            if (!request.Files.IsEmpty())
            {
                var multipartContent = new MultipartFormDataContent();

                int index = 0;

                foreach (var file in request.Files)
                {
                    // The counter advances only for unnamed files: unnamed, "a", unnamed gives
                    // user_file_0, a, user_file_1.
                    var key = file.Name.IsFilled()
                        ? file.Name
                        : $"user_file_{index++}";

                    // Every part uses the form name "File"; the file name is the base64 of the
                    // key's UTF-8 bytes, e.g. "a" becomes "YQ==".
                    multipartContent.Add(content: new ByteArrayContent(file.Content), "File", Convert.ToBase64String(Encoding.UTF8.GetBytes(key)));
                }

                message.Content = multipartContent;
            }

            foreach (var pair in request.Headers)
            {
                // These two are content headers and are rejected on message headers; when there is
                // no content they are silently dropped.
                if (pair.Key == "Content-Type" || pair.Key == "Content-Encoding")
                    message.Content?.Headers.Add(pair.Key, pair.Value);
                else
                    message.Headers.Add(pair.Key, pair.Value);
            }

            // Either the caller's token or a network loss cancels the send.
            var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            try
            {
                // Disposing the subscription after the send stops network loss from cancelling
                // anything further.
                using (networkAvailability.WhenUnavailable(cancellationTokenSource.Cancel))
                {
                    var responseMessage = await client.SendAsync(message, cancellationTokenSource.Token).ConfigureAwait(false);

                    var response = new ElbaHttpResponse(responseMessage, cookieContainer);

                    return response;
                } // end of using
            }
            catch (InvalidCastException)
            {
                // Waits 1.5 seconds before asking the caller to retry the request.
                await Task.Delay(1500);

                throw new RetryRequestException("InvalidCastException in HttpTtranstport");
            }
            catch (WebException e)
            {
                if (!networkAvailability.IsAvailable())
                    throw new NetworkUnavailableException();

                if (e.Response == null)
                    throw;

                // An error reply from the server is returned as a normal response rather than
                // thrown.
                return new ElbaHttpResponse((HttpWebResponse)e.Response, cookieContainer);
            }
            catch (HttpRequestException)
            {
                if (!networkAvailability.IsAvailable())
                    throw new NetworkUnavailableException();
                throw;
            }
            catch (Java.Net.UnknownHostException e)
            {
                if (!networkAvailability.IsAvailable())
                    throw new NetworkUnavailableException();

                var domainNotAvailableMessage = "Данный домен недоступен";

                throw new ElbaWebException(e.Message, domainNotAvailableMessage);
            }
            catch (Java.Lang.Exception e)
            {
                throw new InvalidHttpStatusCodeException(e.Message);
            }
        }

        /// <summary>
        /// Creates the logger on first use and reuses it afterwards.
        /// </summary>
        private ILog getLog() => logger ?? (logger = logActivator());
    }
}
