/*
 * Builds the article-and-video screen model from marketing content that is read once, when the
 * model is constructed. News, YouTube items and help articles each become display items, and every
 * such list ends with a fixed "more" tile that links out. Courses are passed through unchanged.
 * The content badge counter is reset only when an organization is stored. Each link method logs an
 * analytics event tagged with the organization id before it returns a URL action. LoadDataAsync
 * only asks the provider to load images, and Init sets the course-scroll flag.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.BadgeNotifications;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    public class ElbaContentViewModel : ElbaViewModel, IAsynchronousModel, IInitableModel<bool>
    {
        private readonly AnalyticsWrapper analytics;
        private readonly MarketingContentProvider marketingContentProvider;
        private readonly string organizationId;

        /// <summary>
        /// A non-breaking space glued between two words keeps them on one line, so the tile
        /// captions do not wrap between those words.
        /// </summary>
        private const string nbsp = "\u00A0"; //'\u00A0'

        public override string Title => "Статьи и видео";

        public ElbaContentItem[] Blog { get; }
        public ElbaContentItem[] Courses { get; }
        public ElbaContentItem[] Videos { get; }
        public ElbaContentItem[] Texts { get; }

        /// <summary>
        /// Set only through Init, from the bool the screen is opened with.
        /// </summary>
        public bool ScrollToCourses { get; set; }

        public ElbaContentViewModel(AnalyticsWrapper analytics,
            OrganizationRepository organizationRepository,
            MarketingContentProvider marketingContentProvider, 
            IBadgeCounterRepository badgeCounterRepository
        )
        {
            this.analytics = analytics;
            this.marketingContentProvider = marketingContentProvider;
            
            var organization = organizationRepository.Get();
            // The badge counter is zeroed only when an organization exists, so it stays unchanged
            // when there is none.
            if (organization != null)
                badgeCounterRepository.Save(BadgeCounterType.ContentCounter, 0);
            // If the repository returns null, ?. skips the whole rest of the chain, so this field
            // stays null.
            organizationId = organization?.Id.ToString().EmptyIfNull();

            // These arrays are get-only and filled only here, so later provider updates do not
            // change their contents.
            var elbaContent = marketingContentProvider.GetContent();

            // Each source item maps one to one, and Append adds one more tile at the end, so three
            // news items give four entries. The extra tile uses LocalImage, a bundled picture,
            // instead of ImageLink.
            Blog = elbaContent.News.Select(x => new ElbaContentItem
            {
                Title = x.Title,
                Description = x.Description,
                Link = x.Link,
                ImageLink = x.ImageLink,
            }).Append(new ElbaContentItem
            {
                Title = "Посты про важные обновления Эльбы, законов и" + nbsp + "наши лучшие статьи и" + nbsp + "видео",
                Link = "https://accounting-service.example/blog?utm_source=mobile_app&utm_medium=blog&utm_campaign=media-content",
                LocalImage = "content_blog_more",
            }).ToArray();
            Videos = elbaContent.YoutubeItems.Select(x => new ElbaContentItem
            {
                Title = x.Title,
                Link = x.Link,
                ImageLink = x.ImageLink,
            }).Append(new ElbaContentItem
            {
                Title = "Видео научат вас экономить, не" + nbsp + "нарушать закон и" + nbsp + "даже повеселят. Подписывайтесь!",
                Link = "https://www.youtube.com/user/ExampleChannel?utm_source=mobile_app&utm_medium=video&utm_campaign=media-content",
                LocalImage = "content_youtube_more",
            }).ToArray();
            Texts = elbaContent.HelpArticles.Select(x => new ElbaContentItem
            {
                Title = x.Title,
                Description = x.Description,
                Link = x.Link,
                ImageLink = x.ImageLink,
            }).Append(new ElbaContentItem
            {
                Title = "Статьи с" + nbsp + "ответами на" + nbsp + "самые болезненные вопросы о налогах и" + nbsp + "отчётности" + nbsp, 
                Link = "https://accounting-service.example/enquiry?utm_source=mobile_app&utm_medium=enquiry&utm_campaign=media-content",
                LocalImage = "content_texts_more",
            }).ToArray();
            // Unlike the other sections, courses get no extra tile.
            Courses = elbaContent.Courses;
        }

        public IActionResult GoToWeb(IContentItem item)
        {
            // For content items, the event action is the item's link itself. The social-network
            // methods below log fixed names instead.
            SendAnalytics(item.Link);
            return new GoToUrlActionResult(item.Link);
        } 

        public IActionResult GoToYoutube()
        {
            SendAnalytics("Youtube");
            return new GoToUrlActionResult("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
        }

        public IActionResult GoToVK()
        {
            SendAnalytics("VK");
            return new GoToUrlActionResult("https://vk.com/example_community");
        }

        public IActionResult GoToTelegram()
        {
            SendAnalytics("Telegram");
            return new GoToUrlActionResult("https://t.me/example_journal");
        }

        public IActionResult GoToFacebook()
        {
            SendAnalytics("Facebook");
            return new GoToUrlActionResult("https://www.facebook.com/example.page/");
        }

        /// <summary>
        /// The cancellation token goes straight to the provider. The result asks for no further UI
        /// action once the images are loaded.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancellation)
        {
            await marketingContentProvider.LoadImages(cancellation);
            return new NoActionResult();
        }

        public void Init(bool data)
        {
            ScrollToCourses = data;
        }

        private void SendAnalytics(string action)
        {
            // Every event uses the "MediaContent" category and carries the organization id, which
            // may be null.
            analytics.SendEvent("MediaContent", action, organizationId);
        }
    }
}
