namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using System;

    /// <summary>
    /// One piece of marketing content (article, news, video) shown as a tile.
    /// </summary>
    public interface IContentItem
    {
        string Title { get; set; }

        string ShortTitle { get; set; }

        string Link { get; set; }

        string ImageLink { get; set; }

        string ImageLinkSmall { get; set; }

        DateTime Date { get; set; }
    }
}
