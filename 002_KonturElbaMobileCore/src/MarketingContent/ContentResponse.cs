/*
 * JSON shape of the content endpoint. Each of the three sections is mapped from a server-side
 * view-model name through JsonProperty, and each carries its own Error and Items.
 */
namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using Newtonsoft.Json;

    public class ContentResponse
    {
        [JsonProperty("MobileNewsViewModel")]
        public NewsContentItems News { get; set; }

        [JsonProperty("MobileHelpArticlesViewModel")]
        public HelpArticleContentItems HelpArticles { get; set; }

        [JsonProperty("MobileYoutubeContentsViewModel")]
        public YoutubeContentItems YoutubeItems { get; set; }
    }
}
