/*
 * Base view model for a list screen of one item type. A provider from the factory feeds two
 * ListSource objects: the full list, and a list filtered by SearchText. Both are reloaded on load,
 * pull-to-refresh or a forced reload, and Inited turns true only after both have loaded. Search
 * typing is debounced before the filtered list reloads. The class also tracks changes of the
 * current organization and shows a "what's new" banner for a topic chosen by the subclass.
 * Subclasses supply the empty-state check, filtering, detail navigation and item creation.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;

namespace Kontur.Elba.Mobile.Core.Business
{
    public abstract class MainListElbaViewModel<TListItem> : ElbaViewModel, IInitableModel, IAsynchronousModel
    {
        /// <summary>
        /// Optional callback, invoked with ?. when the banner data changes so the view can redraw.
        /// </summary>
        public Action ReloadView;
        protected readonly IServer server;
        protected readonly ICurrentPlatformDetector currentPlatformDetector;
        protected readonly OrganizationSelectionService organizationSelectionService;
        protected readonly OrganizationRepository organizationRepository;

        protected readonly AnalyticsWrapper analytics;
        private readonly ExceptionsHandler exceptionsHandler;
        protected readonly IOrganizationScope organizationScope;
        protected readonly FilterRepository filterRepository;
        private readonly IWhatsNewBannerService whatsNewBannerService;

        private Guid? whatsNewCurrentBannerId = null;

        private DateTime lastMomentOfTextChange = DateTime.MinValue;
        
        public bool ShowOrganizationName => organizationSelectionService.HaveManyOrganizations();

        public string OrganizationName
        {
            get
            {
                var organization = organizationRepository.Get();
                return organization != null ? OrganizationHelpers.FormatName(organization) : string.Empty;
            }
        }

        protected readonly IListSourceProvider<TListItem> sourceProvider;
        /// <summary>
        /// Defaults to a no-op, so callers can invoke it without a null check.
        /// </summary>
        public Action ForceNoItemsUpdate = () => { };
        
        /// <summary>
        /// Guards writes of lastMomentOfTextChange made by overlapping SearchTextChanged calls.
        /// </summary>
        private readonly object lockObject = new object();

        protected MainListElbaViewModel(
            IServer server,
            Func<IListSourceProvider<TListItem>> sourceProviderFactory,
            ICurrentPlatformDetector currentPlatformDetector,
            OrganizationSelectionService organizationSelectionService,
            OrganizationRepository organizationRepository,
            AnalyticsWrapper analytics,
            ExceptionsHandler exceptionsHandler,
            IOrganizationScope organizationScope,
            FilterRepository filterRepository,
            IWhatsNewBannerService whatsNewBannerService)
        {
            this.server = server;
            this.currentPlatformDetector = currentPlatformDetector;
            this.organizationSelectionService = organizationSelectionService;
            this.organizationRepository = organizationRepository;
            // The constructor dereferences organizationRepository.Get() here and again below, so
            // an organization must already be selected when this view model is built.
            this.organizationId = organizationRepository.Get().Id.ToString();

            this.analytics = analytics;
            this.exceptionsHandler = exceptionsHandler;
            this.organizationScope = organizationScope;
            this.filterRepository = filterRepository;
            this.whatsNewBannerService = whatsNewBannerService;

            // Filter data is initialized before the source provider factory runs, so the factory
            // can already read filters.
            filterRepository.InitFilterData();

            sourceProvider = sourceProviderFactory();
            saveOrganizationId = organizationRepository.Get().Id;
            
            ListSource = new ListSource<TListItem>(sourceProvider.GetItems);
            // The lambda reads SearchText each time a page is fetched, so every page uses the text
            // current at that moment.
            SearchListSource = new ListSource<TListItem>((skip, take) => sourceProvider.GetFilteredByTextItems(skip, take, SearchText));

            // oldSearchText also starts empty, so a first SearchTextChanged call with empty text
            // returns at once without searching.
            SearchText = "";
        }

        public ListSource<TListItem> ListSource { get; }
        public ListSource<TListItem> SearchListSource { get; }

        public string SearchText { get; set; }

        #region Действия экрана

        /// <summary>
        /// The header is hidden exactly when the subclass reports the empty state that needs the
        /// panel.
        /// </summary>
        public virtual bool ShowHeader()
        {
            return !IHaveNoItemsAndIMustShowPanel();
        }

        protected virtual WhatsNewTopic WhatsNewBannerTopic => WhatsNewTopic.Undefined;
        public bool ShowWhatsNewBanner => whatsNewCurrentBannerId.HasValue;
        public string WhatsNewBannerText { get; set; }
        public string WhatsNewBannerImage { get; set; }
        public bool SearchInProgress { get; private set; }
        private string oldSearchText = "";
        /// <summary>
        /// The id text is taken once at construction and sent with analytics events; it does not
        /// follow later organization switches.
        /// </summary>
        private string organizationId { get; }
        private Guid saveOrganizationId;
        public bool Inited { get; private set; }

        public abstract Task UpdateListIfEdited();

        /// <summary>
        /// Returns true once per switch: on a difference it stores the new id, so the next call
        /// returns false until the organization changes again.
        /// </summary>
        public bool IsOrganizationChanged()
        {
            if (saveOrganizationId == organizationRepository.Get().Id)
            {
                return false;
            }

            saveOrganizationId = organizationRepository.Get().Id;
            return true;
        }

        public Action AfterSearchCompleted = () => { };

        public async Task<IActionResult> SearchTextChanged(string text)
        {
            SearchText = text;
            return await SearchTextChanged();
        }

        /// <summary>
        /// Debounce: each call stamps its time, waits 300 ms, and gives up if a later call stamped
        /// a later time. Example: keystrokes at 0 ms and 200 ms; the first call wakes at 300 ms,
        /// sees 200 &gt; 0 and returns; the second call wakes at 500 ms and runs the search.
        /// </summary>
        public async Task<IActionResult> SearchTextChanged()
        {
            var pressTime = DateTimeHelpers.Now;
            
            lock (lockObject)
            {
                lastMomentOfTextChange = pressTime;
            }

            // Text equal to the last searched text triggers no search.
            if (oldSearchText == SearchText)
                return new NoActionResult();

            await Task.Delay(300);
            
            

            if (lastMomentOfTextChange > pressTime)
                return new NoActionResult();

            analytics.SendEvent("search", StringHelpers.EmptyIfNull(SearchText), organizationId);

            SearchInProgress = true;
            // The text is recorded before the reload, so a repeat of the same text arriving during
            // the search is skipped.
            oldSearchText = SearchText;
            // The continuation runs once the reload task has finished in any state, then
            // SearchInProgress is cleared.
            await SearchListSource.Reload().ContinueWith(_ =>
            {
                AfterSearchCompleted?.Invoke();
            });
            SearchInProgress = false;
            return new NoActionResult();
        }

        /// <summary>
        /// The full list loads first, then the search list. Inited and AfterReload are reached only
        /// if both loads finish without throwing.
        /// </summary>
        public async Task ReloadData(bool continueOnCapturedContext)
        {
            await ListSource.Reload().ConfigureAwait(continueOnCapturedContext);
            await SearchListSource.Reload().ConfigureAwait(continueOnCapturedContext);
            Inited = true;
            AfterReload();
        }

        /// <summary>
        /// The screens' reload after an edit (force, forceReload): the lists are read again even
        /// when loaded before; not forced, only lists never loaded are read. The awaiting screen
        /// code goes on on its own context.
        /// </summary>
        public Task ReloadData(bool force = true, bool forceReload = true)
        {
            // && binds tighter than ||. Example: force = false with Inited = true gives a
            // completed task and no reload; force = false with Inited = false still reloads.
            return force && forceReload || !Inited ? ReloadData(continueOnCapturedContext: true) : Task.CompletedTask;
        }

        protected virtual void AfterReload()
        {
        }

        public async Task<IActionResult> OnPullToRefresh()
        {
            try
            {
                // Any exception from the server pull or the reload goes to the exceptions handler,
                // and AfterPullToRefresh is skipped. Both paths return NoActionResult.
                await server.Pull();
                // A single bool argument binds to the continueOnCapturedContext overload, because
                // it needs no default parameter filled in.
                await ReloadData(true);
                AfterPullToRefresh();
            }
            catch (Exception ex)
            {
                exceptionsHandler.Handle(ex);
                return new NoActionResult();
            }

            return new NoActionResult();
        }

        protected virtual void AfterPullToRefresh()
        {
        }

        public void ClearSearchText()
        {
            SearchText = "";
        }

        public virtual void Init()
        {
        }

        public virtual async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            // With ConfigureAwait(false), the code after this await may resume off the calling
            // context.
            await ReloadData(continueOnCapturedContext: false);
            return new NoActionResult();
        }
        
        /// <summary>
        /// Skipped for the default Undefined topic. Text, image and redraw change only when today's
        /// banner id differs from the one shown, so repeated calls for the same banner do nothing.
        /// </summary>
        public void UpdateWhatsNewBannerBlock()
        {
            if (WhatsNewBannerTopic == WhatsNewTopic.Undefined)
                return;

            var todayBanner = whatsNewBannerService.GetTodayBannerData(WhatsNewBannerTopic);
            if (whatsNewCurrentBannerId != todayBanner.BannerId)
            {
                whatsNewCurrentBannerId = todayBanner.BannerId;
                // The banner text comes from the member named Item2.
                WhatsNewBannerText = todayBanner.Item2;
                WhatsNewBannerImage = todayBanner.BannerImage;
                ReloadView?.Invoke();
            }
        }

        /// <summary>
        /// Dismisses with true and returns the service's result. The current banner id is kept
        /// here; only DismissWhatsNewItemBanner refreshes the banner block.
        /// </summary>
        public IActionResult GoToWhatsNewItem()
        {
            return whatsNewCurrentBannerId.HasValue
                ? whatsNewBannerService.DismissBanner(whatsNewCurrentBannerId.Value, true)
                : NoActionResult.Instance;
        }

        public IActionResult DismissWhatsNewItemBanner()
        {
            if (!whatsNewCurrentBannerId.HasValue)
                return NoActionResult.Instance;

            // The banner is dismissed with false, then the block is re-queried so the next banner,
            // if any, replaces it.
            var result = whatsNewBannerService.DismissBanner(whatsNewCurrentBannerId.Value, false);

            UpdateWhatsNewBannerBlock();
            return result;
        }

        #endregion

        public abstract bool IHaveNoItemsAndIMustShowPanel();

        public abstract void ClearFilterWithoutReloading();

        public virtual Task<IActionResult> ClearFilter()
        {
            return Task.FromResult<IActionResult>(new NoActionResult());
        }

        public abstract Task<IActionResult> GoToDetail(TListItem item);

        public virtual Task<IActionResult> GoToFilterScreen()
        {
            return Task.FromResult<IActionResult>(new NoActionResult());
        }

        public IActionResult GoToRegistration()
        {
            return DemoRegistrationBlockHelper.GoToRegistration();
        }
        
        public virtual string[] FilterCaption => new string[0];

        public virtual bool ShowOldFilter => false;

        public virtual IEnumerable<MenuItem> GetMenuItems()
        {
            return null;
        }

        public abstract bool FilterTurnedOn { get; }

        public abstract Task<IActionResult> AddNew();

        /// <summary>
        /// Both search flags stay false until the first full reload has set Inited.
        /// </summary>
        public bool HaveItemsSearch => Inited && SearchListSource.Any();

        public bool HaveNotItemsSearch => Inited && !SearchListSource.Any();
    }
}
