/*
 * Detail screen for a news item whose content is a picture collection. InitViewModel takes the
 * content from the item and turns it into an array of slide view data through
 * WhatsNewPictureViewData, which resolves each picture path with the injected resolver.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.ModelBinding;
using SimpleContainer.Interface;

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    public class WhatsNewDetailPictureCollectionViewModel : WhatsNewDetailBaseViewModel
    {
        private readonly IWhatsNewPathResolver whatsNewPathResolver;
        
        public WhatsNewPictureViewData[] Items { get; set; }
        
        public WhatsNewDetailPictureCollectionViewModel(
            IWhatsNewRepository whatsNewRepository, 
            IWhatsNewBannerService whatsNewBannerService, 
            IWhatsNewPathResolver whatsNewPathResolver, AnalyticsSender analyticsSender)
            : base(whatsNewRepository, whatsNewBannerService, analyticsSender)
        {
            this.whatsNewPathResolver = whatsNewPathResolver;
        }
        
        public override void InitViewModel(WhatsNewItem whatsNewItem)
        {
            // The as cast yields null when the content is of another type, and
            // FromWhatsNewPictureCollection then returns an empty array instead of throwing.
            var whatsNewContent = whatsNewItem.Content as WhatsNewPictureCollection;
            // CustomTitle comes from the base class. When it is non-null it replaces the first
            // slide's text, and the later slides keep their own text.
            Items = WhatsNewPictureViewData.FromWhatsNewPictureCollection(whatsNewPathResolver, whatsNewContent, CustomTitle);
        }
    }
}
