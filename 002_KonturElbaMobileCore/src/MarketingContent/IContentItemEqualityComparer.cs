/*
 * Compares content items by value. Two items are equal when both are non-null and their Link,
 * ImageLink, ImageLinkSmall, Title, ShortTitle and Date all match. Description and the concrete
 * type are not compared, so a news item and an article with identical fields are equal.
 * GetHashCode combines the same six fields, which keeps equal items in the same hash bucket.
 */
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    public class IContentItemEqualityComparer : IEqualityComparer<IContentItem>
    {
        public bool Equals(IContentItem x, IContentItem y)
        {
            return x != null && y != null && x.Link == y.Link && x.ImageLink == y.ImageLink && x.ImageLinkSmall == y.ImageLinkSmall && x.Title == y.Title && x.ShortTitle == y.ShortTitle && x.Date == y.Date;
        }

        public int GetHashCode(IContentItem obj)
        {
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing; the
            // default string comparer hashes a null field as 0, so items with missing links still
            // hash.
            unchecked
            {
                int hashCode = 364519535;
                var comparer = EqualityComparer<string>.Default;
                hashCode = (hashCode * -1521134295) + comparer.GetHashCode(obj.Link);
                hashCode = (hashCode * -1521134295) + comparer.GetHashCode(obj.ImageLink);
                hashCode = (hashCode * -1521134295) + comparer.GetHashCode(obj.ImageLinkSmall);
                hashCode = (hashCode * -1521134295) + comparer.GetHashCode(obj.Title);
                hashCode = (hashCode * -1521134295) + comparer.GetHashCode(obj.ShortTitle);
                hashCode = (hashCode * -1521134295) + obj.Date.GetHashCode();
                return hashCode;
            }
        }
    }
}
