/*
 * Keeps the marketing content the app shows: it is loaded from storage at construction and
 * refreshed from the network once a cache period has passed. ReloadDataIfNeed fetches a
 * ContentResponse and replaces each section that arrived without an error. It deletes cached
 * images no longer referenced, counts new links for a badge, and saves the content and the update
 * time. LoadImages and LoadSmallImages then download the images of the current content into the
 * image cache. GetContent returns the same instance that reloads change, and ForceReload backdates
 * the stored time so the next reload call fetches.
 */
namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Kontur.Elba.Mobile.Core.BadgeNotifications;
    using Kontur.Elba.Mobile.Core.Helpers;
    using Kontur.Elba.Mobile.Core.Logging;
    using Kontur.Elba.Mobile.Core.Network;
    using Kontur.Elba.Mobile.Core.PlatformDetecting;
    using Kontur.Elba.Mobile.Core.Serialization;
    using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

    public class MarketingContentProvider
    {
        /// <summary>
        /// Storage key for the serialized content; the constructor reads it, and a reload that
        /// finds new items writes it.
        /// </summary>
        private const string ContentKey = "ElbaContentNewData";

        /// <summary>
        /// Storage key for the time of the last reload in which every section came back without an
        /// error. ItsTimeForUpdate compares against it, and ForceReload backdates it.
        /// </summary>
        private const string ContentTimeToUpdateKey = "ContentDataTimeToUpdate";

        private const int DebugCacheTimeSeconds = 15;

        /// <summary>
        /// 24*60*60 = 86400 seconds, one day; debug builds wait 15 seconds instead.
        /// </summary>
        private const int ProductionCacheTimeSeconds = 24 * 60 * 60;

        private readonly IContentApi contentApi;

        private readonly IApplicationKeyValueStorage applicationKeyValueStorage;

        private readonly ILog log;

        private readonly DebugModeDetector debugModeDetector;

        private readonly IInternetImagesCache internetImagesCache;

        private readonly INetworkAvailability networkAvailability;
        private readonly IBadgeCounterRepository badgeCounterRepository;
        private readonly int cacheTime;

        private readonly MobilePlatform currentPlatform;

#pragma warning disable RCS1170 // Use read-only auto-implemented property.
        /// <summary>
        /// The constructor may replace this instance with the stored copy. After that, reloads
        /// assign its arrays rather than the object, so a reference taken from GetContent stays
        /// current.
        /// </summary>
        private readonly ElbaContent content = new ElbaContent();
#pragma warning restore RCS1170 // Use read-only auto-implemented property.

        public MarketingContentProvider(IContentApi contentApi, IApplicationKeyValueStorage applicationKeyValueStorage, ILog log, DebugModeDetector debugModeDetector, IInternetImagesCache internetImagesCache, INetworkAvailability networkAvailability, IBadgeCounterRepository badgeCounterRepository, ICurrentPlatformDetector currentPlatformDetector)
        {
            this.contentApi = contentApi;
            this.applicationKeyValueStorage = applicationKeyValueStorage;
            this.log = log;
            this.debugModeDetector = debugModeDetector;
            this.internetImagesCache = internetImagesCache;
            this.networkAvailability = networkAvailability;
            this.badgeCounterRepository = badgeCounterRepository;
            // The period is chosen once here, so a later change of debug mode does not affect this
            // instance.
            this.cacheTime = debugModeDetector.IsDebug ? DebugCacheTimeSeconds : ProductionCacheTimeSeconds; //в секундах
            this.currentPlatform = currentPlatformDetector.GetPlatform();

            try
            {
                // When nothing is stored, content keeps the empty instance from the field
                // initializer.
                var contentJson = applicationKeyValueStorage.GetStringOrNull(ContentKey);
                if (contentJson != null)
                {
                    this.content = JsonSerializer.Deserialize<ElbaContent>(contentJson); //getting the last content from the cache.
                }
            }
            catch (Exception e)
            {
                // A failure reading or parsing the stored content is logged and replaced by empty
                // content, so storage problems never make the constructor throw.
                this.content = new ElbaContent();
                log.Error("Загрузка контента из базы в конструкторе MarketingContentProvider", e);
            }
        }

        public ElbaContent GetContent()
        {
            return this.content;
        }

        /// <summary>
        /// Builds the dashboard list from at most one newest item per section, sorted newest first,
        /// and then adds the courses marker and the show-all marker at the end. Example: news dated
        /// day 3, an article dated day 5 and no videos give [article, news, courses marker,
        /// show-all marker]. OfType gives the first sequence the IContentItem element type, and the
        /// other arrays join it covariantly.
        /// </summary>
        public IEnumerable<IContentItem> GetDashboardContent()
        {
            var result = new[]
            {
                 this.content.News.OfType<IContentItem>().OrderByDescending(x => x.Date).Take(1),
                 this.content.HelpArticles.OrderByDescending(x => x.Date).Take(1),
                 this.content.YoutubeItems.OrderByDescending(x => x.Date).Take(1)
            }.SelectMany(x => x).OrderByDescending(x => x.Date).ToList();
            result.Add(new ElbaContentShowCoursesItem());
            result.Add(new ElbaContentShowAllItem());
            return result;
        }

        /// <summary>
        /// Does nothing when offline or before the cache period has passed. Errors other than
        /// cancellation are logged only outside debug mode, so callers never receive an exception.
        /// </summary>
        public async Task ReloadDataIfNeed(bool updateContentCounter = true)
        {
            //пропускаем обновление если данные достаточно новые
            if (!this.networkAvailability.IsAvailable() || !ItsTimeForUpdate())
            {
                return;
            }

            try
            {
                var errors = new List<string>();
                var newContentCount = 0;
                // ContentApi turns its own failures into a News error, so this call normally
                // returns rather than throws.
                var response = await this.contentApi.GetContent();

                // A section with a filled Error is recorded and its cached items are kept; a null
                // section is skipped and also keeps its items.
                if (response.News != null && response.News.Error.IsFilled())
                {
                    errors.Add(response.News.Error);
                }
                else if (response.News != null)
                {
                    // Counting and image cleanup must compare against the old array, so they run
                    // before the assignment replaces it.
                    newContentCount += this.NewItemsCount(response.News.Items, this.content.News);
                    this.DeleteOldImages(response.News.Items, this.content.News);
                    this.content.News = response.News.Items; //если фейлится, то контент остается тем же.
                }

                if (response.HelpArticles != null && response.HelpArticles.Error.IsFilled())
                {
                    errors.Add(response.HelpArticles.Error);
                }
                else if (response.HelpArticles != null)
                {
                    newContentCount += this.NewItemsCount(response.HelpArticles.Items, this.content.HelpArticles);
                    this.DeleteOldImages(response.HelpArticles.Items, this.content.HelpArticles);
                    this.content.HelpArticles = response.HelpArticles.Items;
                }

                if (response.YoutubeItems != null && response.YoutubeItems.Error.IsFilled())
                {
                    errors.Add(response.YoutubeItems.Error);
                }
                else if (response.YoutubeItems != null)
                {
                    newContentCount += this.NewItemsCount(response.YoutubeItems.Items, this.content.YoutubeItems);
                    this.DeleteOldImages(response.YoutubeItems.Items, this.content.YoutubeItems);
                    this.content.YoutubeItems = response.YoutubeItems.Items;
                }

                // Content is saved only when at least one new link arrived; sections replaced with
                // removals or edits alone change memory but not storage.
                if (newContentCount > 0)
                {
                    //нужно сериализовать явно в базу, потому что иначе при сериализации сформируются урлы актуальные на момент запроса.
                    var contentJson = JsonSerializer.SerializeToString(this.content);
                    applicationKeyValueStorage.Save(ContentKey, contentJson);

                    if (updateContentCounter)
                    {
                        // Passing false refreshes without touching the badge. The badge is set to
                        // this reload's count: for example, 2 new news items and 1 new video save
                        // 3.
                        this.badgeCounterRepository.Save(BadgeCounterType.ContentCounter, newContentCount);
                    }
                }

                // Throwing after the save keeps the good sections but skips storing the update
                // time, so the next call fetches again instead of waiting out the cache period.
                if (errors.Any())
                {
                    throw new Exception(string.Join(", ", errors));
                }

                applicationKeyValueStorage.Save(ContentTimeToUpdateKey, DateTimeHelpers.Now);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                if (!this.debugModeDetector.IsDebug)
                {
                    this.log.Error("Загрузка контента из сети в MarketingContentProvider", e);
                }
            }
        }

        /// <summary>
        /// Removes from the image cache each old ImageLink that no new item uses. Example: old
        /// links {a, b} and new links {b, c} delete only a.
        /// </summary>
        private void DeleteOldImages(IEnumerable<IContentItem> newContent, IEnumerable<IContentItem> oldContent)
        {
            var imageUrlsFromContent = oldContent.Select(x => x.ImageLink).ToArray();
            var newImageUrls = newContent.Select(x => x.ImageLink).ToArray();
            var urlsWhichMustBeDeleted = imageUrlsFromContent.Where(x => !newImageUrls.Contains(x)).ToArray();
            foreach (var uri in urlsWhichMustBeDeleted)
            {
                this.internetImagesCache.RemoveFromCache(uri);
            }
        }

        /// <summary>
        /// Counts new items whose Link was not among the old links; duplicate links in the new
        /// array are each counted. Example: old {a, b} and new {b, c, d} give 2.
        /// </summary>
        private int NewItemsCount(IEnumerable<IContentItem> newContent, IEnumerable<IContentItem> oldContent)
        {
            var oldUrls = oldContent.Select(x => x.Link).ToArray();
            return
                newContent.Select(x => x.Link)
                    .ToArray()
                    .Select(x => x)
                    .ToArray()
                    .Where(x => !oldUrls.Contains(x))
                    .Count();
        }

        /// <summary>
        /// Downloads the large images section by section, news first. Each batch waits for the
        /// previous one, and the cache skips URLs it already holds.
        /// </summary>
        public async Task LoadImages(CancellationToken? cancellation)
        {
            await this.LoadImages(this.content.News.Select(x => x.ImageLink).ToArray(), cancellation);
            await this.LoadImages(this.content.HelpArticles.Select(x => x.ImageLink).ToArray(), cancellation);
            await this.LoadImages(this.content.YoutubeItems.Select(x => x.ImageLink).ToArray(), cancellation);
        }

        public async Task LoadSmallImages(CancellationToken? cancellation = null)
        {
            // On iOS no small images are downloaded at all.
            if (this.currentPlatform == MobilePlatform.Ios)
            {
                return;
            }

            await this.LoadImages(this.content.News.Select(x => x.ImageLinkSmall).ToArray(), cancellation);
            await this.LoadImages(this.content.HelpArticles.Select(x => x.ImageLinkSmall).ToArray(), cancellation);
            await this.LoadImages(this.content.YoutubeItems.Select(x => x.ImageLink).ToArray(), cancellation);
        }

        /// <summary>
        /// Loads URLs one at a time. LoadImageToCache swallows its own cancellation, so the token
        /// check after each URL is what stops the loop. A download error ends the rest of this
        /// batch after it is logged.
        /// </summary>
        private async Task LoadImages(string[] urls, CancellationToken? cancellation)
        {
            try
            {
                foreach (var imageUrl in urls)
                {
                    await this.internetImagesCache.LoadImageToCache(imageUrl, cancellation);
                    if (cancellation.HasValue && cancellation.Value.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                //это просто таска не дождалась, это нормально.
            }
            catch (Exception e)
            {
                this.log.Error("Загрузка картинок в MarketingContentProvider", e);
            }
        }

        /// <summary>
        /// Returns true when no update time is stored or the content is empty; otherwise only when
        /// more than cacheTime seconds have passed. Example: in production, content saved 25 hours
        /// ago gives 90000 &gt; 86400, so the result is true.
        /// </summary>
        private bool ItsTimeForUpdate()
        {
            var contentUpdateTime = this.applicationKeyValueStorage.GetDateOrNull(ContentTimeToUpdateKey);
            if (contentUpdateTime == null)
            {
                return true;
            }

            if (!this.content.IsEmpty())
            {
                return (DateTimeHelpers.Now - contentUpdateTime.Value).TotalSeconds > this.cacheTime;
            }

            return true;
        }

        public void ForceReload()
        {
            // A time 90 days back exceeds both cache periods, so the next ReloadDataIfNeed fetches
            // if the network is available; this method does not fetch by itself.
            applicationKeyValueStorage.Save(ContentTimeToUpdateKey, DateTimeHelpers.Now.AddDays(-90));
        }
    }
}
