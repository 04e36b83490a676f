/*
 * Fetches marketing content as JSON from a fixed endpoint and deserializes it into a
 * ContentResponse. Request and parsing failures do not throw. Instead, GetContent returns a
 * response whose News section carries the error message and an empty Items array, and whose other
 * sections are left null.
 */
namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    using Kontur.Elba.Mobile.Core.Helpers;
    using Kontur.Elba.Mobile.Core.Network;

    using Newtonsoft.Json;

    public class ContentApi : IContentApi
    {
        private readonly DebugModeDetector debugModeDetector;

        private readonly HttpClient httpClient;

        /// <summary>
        /// Because this constant is false, the url getter picks the production address whatever the
        /// debug detector reports; the demo endpoint is reachable only when both are true.
        /// </summary>
        public const bool AllowDebugContent = false;

        private string url
        {
            get
            {
                var link = debugModeDetector.IsDebug && AllowDebugContent ? "https://demo.content-service.example/mobile/content" : "https://content-service.example/mobile/content";
                return link;
            }
        }

        public ContentApi(IHttpClientConstructor httpClientConstructor, DebugModeDetector debugModeDetector)
        {
            this.debugModeDetector = debugModeDetector;
            // Each instance builds its own HttpClient with a fresh cookie container, so cookies
            // are not shared with other clients.
            this.httpClient = httpClientConstructor.CreateHttpClient(new CookieContainer());
        }

        public async Task<ContentResponse> GetContent()
        {
            try
            {
                var stringResponse = await httpClient.GetStringAsync(this.url);
                var result = JsonConvert.DeserializeObject<ContentResponse>(stringResponse);
                return result;
            }
            catch (Exception ex)
            {
                // MarketingContentProvider records a filled News.Error as an error and keeps its
                // cached news, and it skips the null help and video sections.
                return new ContentResponse { News = new NewsContentItems { Error = ex.Message, Items = new NewsContentItem[0] } };
            }
        }
    }
}
