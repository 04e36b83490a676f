/*
 * Detail screen for HTML news content. InitViewModel takes the content's file name and stores the
 * full path from the injected resolver for the view to load.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.ModelBinding;
using SimpleContainer.Interface;

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    public class WhatsNewDetailTextViewModel : WhatsNewDetailBaseViewModel
    {
        private readonly IWhatsNewPathResolver whatsNewPathResolver;
        
        public WhatsNewDetailTextViewModel(
            IWhatsNewRepository whatsNewRepository, 
            IWhatsNewBannerService whatsNewBannerService, 
            IWhatsNewPathResolver whatsNewPathResolver,
            AnalyticsSender analyticsSender)
            : base(whatsNewRepository, whatsNewBannerService, analyticsSender)
        {
            this.whatsNewPathResolver = whatsNewPathResolver;
        }

        public string HtmlFile { get; set; }

        public override void InitViewModel(WhatsNewItem whatsNewItem)
        {
            // Content of any other type gives a null file name, and that null is still passed to
            // the resolver.
            var htmlFileName = (whatsNewItem.Content as WhatsNewHtmlContent)?.FileName;
            HtmlFile = whatsNewPathResolver.GetFullHtmlPath(htmlFileName);
        }
    }
}
