using System;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    /// <summary>
    /// The "what's new" banner of a list screen: today's unread item, its dismissal, and the screen
    /// its "try" button opens.
    /// </summary>
    public interface IWhatsNewBannerService
    {
        (Guid? BannerId, string BannerText, string BannerImage) GetTodayBannerData(WhatsNewTopic topic);

        Action GetGoToTryAction(WhatsNewTopic topic);

        IActionResult GetGoToTryCloseResult(WhatsNewTopic topic);

        IActionResult DismissBanner(Guid id, bool needGoTo = false);
    }
}
