/*
 * News item from the content endpoint, whose Link is read from the JSON field NewsLink.
 * NewsContentItems wraps the news section of a response: an Error string that the provider treats
 * as failure, or the Items array.
 */
namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using System;

    using Kontur.Elba.Mobile.Core.Helpers;

    using Newtonsoft.Json;

    public class NewsContentItem : IContentItem
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string ImageLink { get; set; }

        [JsonProperty("NewsLink")]
        public string Link { get; set; }

        public string ImageLinkSmall { get; set; }

        public string ShortTitle { get; set; }

        public DateTime Date { get; set; }
    }

    public class NewsContentItems
    {
        public string Error { get; set; }

        public NewsContentItem[] Items { get; set; }
    }
}
