/*
 * Extension helpers for HTTP calls. Get and PostTo start a request builder on an executor with the
 * matching method. ThrowIfNot lets a response through only when its status is in the allowed list.
 * Otherwise it throws an exception whose message holds the status, the request URI, the headers
 * and the body, to help diagnosis.
 */
using System.Linq;
using System.Net;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Serialization;

namespace Kontur.Elba.Mobile.Core.Network
{
    public static class HttpHelpers
    {
        public static HttpRequestBuilder Get(this IHttpRequestExecutor endpoint, string path)
        {
            return endpoint.Request(path, HttpMethod.GET);
        }

        public static HttpRequestBuilder PostTo(this IHttpRequestExecutor endpoint, string path)
        {
            return endpoint.Request(path, HttpMethod.POST);
        }

        public static ElbaHttpResponse ThrowIfNotOk(this ElbaHttpResponse response)
        {
            return ThrowIfNot(response, HttpStatusCode.OK);
        }

        /// <summary>
        /// With an empty status list, no status matches, so every response throws.
        /// </summary>
        public static ElbaHttpResponse ThrowIfNot(this ElbaHttpResponse response, params HttpStatusCode[] statusCodes)
        {
            if (statusCodes.Contains(response.StatusCode))
                return response;

            // Lists one header per line and shows only the first value of each header.
            var allHeadersText = string.Join(System.Environment.NewLine, response.GetHeaders().Select(header => $"{header.Key}: {header.Value.FirstOrDefault().EmptyIfNull()}"));
            var bodyText = ReadBody(response);

            throw new InvalidHttpStatusCodeException($"Invalid status code: {response.StatusCode} for request to {response.RequestUri}. Headers: {allHeadersText}. Body: {bodyText}");
        }

        static HttpRequestBuilder Request(this IHttpRequestExecutor endpoint, string path, HttpMethod method)
        {
            return new HttpRequestBuilder(endpoint, path, method);
        }

        static string ReadBody(ElbaHttpResponse response)
        {
            try
            {
                // Blocks on the read, because it runs while building an exception message inside
                // synchronous code.
                return response.ReadContentAsStringAsync().Result;
            }
            catch (System.Exception ex)
            {
                // A failed body read goes into the message, so the status error still surfaces and
                // is not replaced by the read error.
                return $"<could not read body>,{ex}";
            }
        }
    }
}
