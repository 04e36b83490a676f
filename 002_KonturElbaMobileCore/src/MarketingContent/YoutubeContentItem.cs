/*
 * Video item from the content endpoint; unlike news and articles it has no Description, and its
 * Link keeps the JSON name Link. YoutubeContentItems wraps the video section: an Error string or
 * the Items array.
 */
namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using System;

    using Kontur.Elba.Mobile.Core.Helpers;

    using Newtonsoft.Json;

    public class YoutubeContentItem : IContentItem
    {
        public string Title { get; set; }

        [JsonProperty("Link")]
        public string Link { get; set; }

        public string ImageLink { get; set; }

        public string ImageLinkSmall { get; set; }

        public string ShortTitle { get; set; }

        public DateTime Date { get; set; }
    }

    public class YoutubeContentItems
    {
        public string Error { get; set; }

        public YoutubeContentItem[] Items { get; set; }
    }
}
