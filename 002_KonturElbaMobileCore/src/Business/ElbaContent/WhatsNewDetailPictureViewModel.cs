/*
 * Detail screen for a news item with a single picture. InitViewModel reads the file name, subtitle
 * and clipping flag from the content and turns the file name into a full path with the injected
 * resolver.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.ModelBinding;
using SimpleContainer.Interface;

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    public class WhatsNewDetailPictureViewModel : WhatsNewDetailBaseViewModel
    {
        private readonly IWhatsNewPathResolver whatsNewPathResolver;
        
        public WhatsNewDetailPictureViewModel(
            IWhatsNewRepository whatsNewRepository, 
            IWhatsNewBannerService whatsNewBannerService, 
            IWhatsNewPathResolver whatsNewPathResolver, AnalyticsSender analyticsSender)
            : base(whatsNewRepository, whatsNewBannerService, analyticsSender)
        {
            this.whatsNewPathResolver = whatsNewPathResolver;
        }

        public string ImageFile { get; set; }
        public string Subtitle { get; set; }
        public bool ClipToBounds { get; set; }

        public override void InitViewModel(WhatsNewItem whatsNewItem)
        {
            // If the content is not a single picture, the cast gives null. Every ?. below then
            // yields null, and ClipToBounds falls back to false.
            var whatsNewContent = whatsNewItem.Content as WhatsNewSinglePicture;

            var imageFileName = whatsNewContent?.FileName;
            ClipToBounds = whatsNewContent?.ClipToBounds ?? false;
            
            // The resolver is called even when imageFileName is null, so the result in that case
            // depends on the resolver.
            ImageFile = whatsNewPathResolver.GetFullPicturePath(imageFileName);
            Subtitle = whatsNewContent?.Subtitle;
        }
    }
}
