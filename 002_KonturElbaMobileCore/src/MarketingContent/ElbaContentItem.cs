/*
 * General content item used for built-in entries such as courses, with a LocalImage resource name
 * alongside the remote links. The two empty subclasses are markers that the provider appends to
 * the dashboard list as "show courses" and "show all" entries, told apart only by type.
 */
namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using System;

    using Kontur.Elba.Mobile.Core.Helpers;

    using Newtonsoft.Json;

    public class ElbaContentItem : IContentItem
    {
        public string Link { get; set; }

        public string Title { get; set; }

        public string LocalImage { get; set; }

        public string LocalImageSmall { get; set; }

        public string ImageLink { get; set; }

        public string Description { get; set; }

        public string ImageLinkSmall { get; set; }

        public string ShortTitle { get; set; }

        public DateTime Date { get; set; }
    }

    public class ElbaContentShowAllItem : ElbaContentItem
    {
    }

    public class ElbaContentShowCoursesItem : ElbaContentItem
    {
    }
}
