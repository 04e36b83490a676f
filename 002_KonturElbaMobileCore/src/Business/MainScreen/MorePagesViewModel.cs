/*
 * Backs the screen titled "Ещё" by exposing which buttons and badges to show, building navigation
 * results for each sub-screen, and handling logout and debug data wiping. Manager status is read
 * once in the constructor and hides planned payments, tasks and letters. Badge counts are plain
 * properties filled only by UpdateBadgeCounters, which runs when a badge counter changes after
 * Init or when an organization change succeeds; until then they stay 0. Chat unread and what's-new
 * counts are read live on each access, so the chat change handler only raises OnCounterChanged for
 * the view to re-read them.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.BadgeNotifications;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Letters;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using PlannedPaymentStatusCodes = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments.MobilePlannedPaymentStatus;

namespace Kontur.Elba.Mobile.Core.Business.MainScreen
{
    public class MorePagesViewModel : ElbaViewModel, IInitableModel
    {
        private readonly IInstallationHistory installationHistory;
        private readonly Session session;
        private readonly IDatabasePurger purger;
        private readonly IBadgeCounterRepository badgeCounterRepository;
        private readonly OrganizationSelectionService organizationSelectionService;
        private readonly OrganizationRepository organizationRepository;
        private readonly PreloginScreenHelper preloginScreenHelper;
        private readonly LogoutHelper logoutHelper;
        private readonly ChatScreenNavigationHelper chatScreenNavigationHelper;
        private readonly IChatClientDataStore chatClientDataStore;
        private readonly AnalyticsSender analyticsSender;
        private readonly IWhatsNewRepository whatsNewRepository;
        private readonly IOrganizationScope organizationScope;
        private readonly ICurrentPlatformDetector currentPlatformDetector;
        /// <summary>
        /// Captured at construction, so a later change of abonent context does not affect a model
        /// that already exists.
        /// </summary>
        private readonly bool isManager;

        public MorePagesViewModel(
            IInstallationHistory installationHistory,
            DebugModeDetector debugModeDetector,
            Session session,
            IDatabasePurger purger,
            IBadgeCounterRepository badgeCounterRepository,
            OrganizationSelectionService organizationSelectionService,
            OrganizationRepository organizationRepository,
            PreloginScreenHelper preloginScreenHelper,
            LogoutHelper logoutHelper,
            ChatScreenNavigationHelper chatScreenNavigationHelper,
            IChatClientDataStore chatClientDataStore,
            IAbonentContext abonentContext,
            AnalyticsSender analyticsSender,
            IWhatsNewRepository whatsNewRepository,
            IOrganizationScope organizationScope,
            ICurrentPlatformDetector currentPlatformDetector)
        {
            this.installationHistory = installationHistory;
            this.session = session;
            this.purger = purger;
            this.badgeCounterRepository = badgeCounterRepository;
            this.organizationSelectionService = organizationSelectionService;
            this.organizationRepository = organizationRepository;
            this.preloginScreenHelper = preloginScreenHelper;
            this.logoutHelper = logoutHelper;
            this.chatScreenNavigationHelper = chatScreenNavigationHelper;
            this.chatClientDataStore = chatClientDataStore;
            this.analyticsSender = analyticsSender;
            this.whatsNewRepository = whatsNewRepository;
            this.organizationScope = organizationScope;
            this.currentPlatformDetector = currentPlatformDetector;
            this.ShowDebugButton = debugModeDetector.IsDebug;
            this.isManager = ContextHelpers.IsManager(abonentContext);
        }

        public override string Title => "Ещё";

        public bool ShowOrganizationName => HaveManyOrganizations;

        /// <summary>
        /// The planned payment, tasks and letters flags are all the inverse of the manager flag
        /// captured in the constructor.
        /// </summary>
        public bool ShowPlannedPaymentButton => !isManager;

        public bool ShowTasksButton => !isManager;

        public bool ShowLettersButton => !isManager;

        public bool HaveManyOrganizations => organizationSelectionService.HaveManyOrganizations();

        public string OrganizationName
        {
            get
            {
                var organization = organizationRepository.Get();
                // With no active organization, or when formatting yields null, an empty string is
                // returned, so bindings never receive null.
                return (organization == null ? null : OrganizationHelpers.FormatName(organization)) ?? "";
            }
        }

        public int UnreadChatMessages => chatClientDataStore.UnreadMessagesCount;

        /// <summary>
        /// Requested with WhatsNewTopic.Undefined and read again on every access.
        /// </summary>
        public int UnreadWhatsNewCount => whatsNewRepository.GetUnreadCount(WhatsNewTopic.Undefined);

        public int NotPayedPlannedPaymentCount { get; private set; }

        public bool NotPayedPlannedPaymentHighlighted { get; private set; }

        public int TasksCount { get; private set; }

        public int LettersCount { get; private set; }

        public int UnreadContentCount { get; private set; }

        public int OtherOrganizationsWithLettersCount { get; private set; }

        public bool LoggedInAtLeastOnce { get; private set; }

        public bool ShowDebugButton { get; }

        /// <summary>
        /// The longer label appears only on iOS for a non-manager account that does not have many
        /// organizations. Any other combination, for example Android or an account with several
        /// organizations, gets the short label.
        /// </summary>
        public string SettingsButtonText
        {
            get
            {
                return currentPlatformDetector.GetPlatform() == MobilePlatform.Ios &&
                    !this.HaveManyOrganizations &&
                    !this.isManager
                    ? "Настройки и оплата"
                    : "Настройки";
            }
        }

        public IActionResult GoToLogin()
        {
            return this.preloginScreenHelper.GoToFullscreeen();
        }

        public IActionResult GoToRequisites()
        {
            return GoToFullscreen<RequisitesViewModel>(ScreenHistory.Push);
        }

        public IActionResult GoToSettings()
        {
            return GoToFullscreen<SettingsViewModel>(ScreenHistory.Push);
        }

        public IActionResult GoToTasks()
        {
            return GoToFullscreen<TasksListViewModel>(ScreenHistory.Push);
        }

        public IActionResult GoToElbaContent()
        {
            analyticsSender.Send("MediaContent", "Переход к контенту из Ещё");

            return GoToFullscreen<ElbaContentViewModel>(ScreenHistory.Push);
        }

        public IActionResult GoToWhatsNew()
        {
            analyticsSender.Send("WhatsNew", "Переход к списку новостей онбординга");
            return GoToFullscreen<WhatsNewListViewModel>(ScreenHistory.Push);
        }

        /// <summary>
        /// Chooses the letter list only when the active organization exists and its INN is filled.
        /// A missing organization or an empty INN sends the user to the INN entry screen instead,
        /// and the analytics event is sent in both cases.
        /// </summary>
        public IActionResult GoToLetters()
        {
            var organization = organizationRepository.Get();
            var haveInn = organization?.Inn.IsFilled() == true;
            analyticsSender.Send("Letters", "Переход к списку писем");

            return haveInn
                ? GoToFullscreen<LetterListViewModel>(ScreenHistory.Push)
                : GoToFullscreen<LetterInnFillmissingViewModel>(ScreenHistory.Push);
        }

        public IActionResult GoToChat()
        {
            return this.chatScreenNavigationHelper.GoToChat(ScreenHistory.Push);
        }

        public IActionResult GoToContractor()
        {
            return GoToFullscreen<ContractorsListViewModel>(ScreenHistory.Push);
        }

        public IActionResult GoToPlannedPayments()
        {
            return GoToFullscreen<PlannedPaymentListViewModel>(ScreenHistory.Push);
        }

        /// <summary>
        /// Logs out through LogoutHelper first, then opens the prelogin screen through the helper's
        /// reset variant of navigation.
        /// </summary>
        public IActionResult Logout()
        {
            this.logoutHelper.Logout();
            return this.preloginScreenHelper.GoToFullscreeenAndReset();
        }

        /// <summary>
        /// Debug path: ends the session and then purges the local database, in that order. It then
        /// opens the prelogin screen with ScreenHistory.Reset and does not go through LogoutHelper.
        /// </summary>
        public IActionResult DebugClean()
        {
            this.session.End();
            this.purger.Purge();
            return new GoToFullscreenActionResult(typeof(PreloginViewModel), ScreenHistory.Reset);
        }

        /// <summary>
        /// Must be called for counters to update: it snapshots LoggedInAtLeastOnce and attaches the
        /// change handlers. Badge counter changes recompute every count before notifying, while
        /// chat changes notify at once because UnreadChatMessages is read live.
        /// </summary>
        public void Init()
        {
            this.LoggedInAtLeastOnce = this.installationHistory.LoggedInAtLeastOnce;

            this.badgeCounterRepository.CounterChanged += () => this.UpdateBadgeCounters();
            this.chatClientDataStore.UnreadMessagesCountChanged += count => this.OnCounterChanged?.Invoke();
        }

        /// <summary>
        /// Opens organization selection modally in Change mode. The callback casts its result to
        /// bool and refreshes the counts only when it is true, so they are re-read for the newly
        /// selected organization.
        /// </summary>
        public IActionResult ChangeOrganization()
        {
            return GoToModalFullScreen<OrganizationSelectionViewModel, OrganizationSelectionViewModel.InputMode>(OrganizationSelectionViewModel.InputMode.Change, result =>
            {
                if ((bool)result)
                    this.UpdateBadgeCounters();
            });
        }

        /// <summary>
        /// Reads the reports, letters and content counts from the badge repository and counts
        /// planned payments with NotPayed status in the current organization scope. It sets the
        /// highlight flag when the planned-payments badge counter is above 0, so 4 unpaid payments
        /// with a badge count of 0 show the number 4 without a highlight. OnCounterChanged fires
        /// once after all values are set, so the view sees them together.
        /// </summary>
        public void UpdateBadgeCounters()
        {
            TasksCount = this.badgeCounterRepository.GetCount(BadgeCounterType.ReportsBadgeCounter);
            LettersCount = this.badgeCounterRepository.GetCount(BadgeCounterType.LettersBadgeCounter);
            UnreadContentCount = this.badgeCounterRepository.GetCount(BadgeCounterType.ContentCounter);
            NotPayedPlannedPaymentCount = this.organizationScope.Select<DomainModel.PlannedPayment>().Where(x => x.Status == PlannedPaymentStatusCodes.NotPayed).Count();
            NotPayedPlannedPaymentHighlighted = this.badgeCounterRepository.GetCount(BadgeCounterType.PlannedPaymentsBadgeCounter) > 0;

            this.OnCounterChanged?.Invoke();
        }

        /// <summary>
        /// Raised after the counter properties are updated or when the chat unread count changes.
        /// Subscribers must re-read the properties, because the event carries no values.
        /// </summary>
        public event System.Action OnCounterChanged;
    }
}
