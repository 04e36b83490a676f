/*
 * Help article from the content endpoint, whose Link is read from the JSON field HelpArticleLink.
 * HelpArticleContentItems wraps one response section: an Error string that the provider treats as
 * failure, or the Items array.
 */
namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using System;

    using Kontur.Elba.Mobile.Core.Helpers;

    using Newtonsoft.Json;

    public class HelpArticleContentItem : IContentItem
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string ImageLink { get; set; }

        [JsonProperty("HelpArticleLink")]
        public string Link { get; set; }

        public string ImageLinkSmall { get; set; }

        public string ShortTitle { get; set; }

        public DateTime Date { get; set; }
    }

    public class HelpArticleContentItems
    {
        public string Error { get; set; }

        public HelpArticleContentItem[] Items { get; set; }
    }
}
