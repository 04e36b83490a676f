/*
 * Computes the combined badge total for the main tabbed screen and republishes it whenever a badge
 * counter or the chat unread count changes. Init must run first: it stores the passed exception
 * text, attaches both change handlers and sends the current user id to analytics. Each handler
 * calls GetCount afresh and raises OnCounterChangedEvent with the new sum. Manager accounts see
 * neither the money tab nor the reports, letters and planned-payment counts.
 */
using System.Linq.Expressions;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.BadgeNotifications;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;

namespace Kontur.Elba.Mobile.Core.Business.MainScreen
{
    public class MainPageTabbedModel : ElbaViewModel, IInitableModel<string>
    {
        private readonly IBadgeCounterRepository badgeCounterRepository;
        private readonly IChatClientDataStore chatClientDataStore;
        private readonly IAbonentContext abonentContext;
        private readonly AmbientAuthenticationContext ambientContext;
        private readonly AnalyticsWrapper analytics;

        public string ExceptionText { get; set; }

        public MainPageTabbedModel(IBadgeCounterRepository badgeCounterRepository,
            IChatClientDataStore chatClientDataStore,
            IAbonentContext abonentContext,
            AnalyticsWrapper analytics,
            AmbientAuthenticationContext ambientContext)
        {
            this.badgeCounterRepository = badgeCounterRepository;
            this.chatClientDataStore = chatClientDataStore;
            this.abonentContext = abonentContext;
            this.analytics = analytics;
            this.ambientContext = ambientContext;
        }

        public bool ShowMoneyTab()
        {
            return !ContextHelpers.IsManager(abonentContext);
        }

        /// <summary>
        /// Sums five sources, but for a manager the three repository counts for reports, letters
        /// and planned payments are forced to 0. A manager with 3 unread chat messages and 2 unread
        /// content items therefore gets 5, while a non-manager also gets the other three counts
        /// added.
        /// </summary>
        public int GetCount()
        {
            var isManager = ContextHelpers.IsManager(abonentContext);
            var reportsCount = isManager ? 0 : badgeCounterRepository.GetCount(BadgeCounterType.ReportsBadgeCounter);
            var chatMessages = chatClientDataStore.UnreadMessagesCount;
            var lettersCount = isManager ? 0 : badgeCounterRepository.GetCount(BadgeCounterType.LettersBadgeCounter);
            var plannedPaymentsCount = isManager ? 0 : badgeCounterRepository.GetCount(BadgeCounterType.PlannedPaymentsBadgeCounter);
            var unreadContentCount = badgeCounterRepository.GetCount(BadgeCounterType.ContentCounter);

            return reportsCount + chatMessages + lettersCount + plannedPaymentsCount + unreadContentCount;
        }

        public void Init(string exceptionText = null)
        {
            ExceptionText = exceptionText;

            badgeCounterRepository.CounterChanged += () => OnCounterChangedEvent?.Invoke(GetCount());
            // The chat count argument is ignored and the full total is recomputed, so the event
            // always carries the combined sum.
            chatClientDataStore.UnreadMessagesCountChanged += count => OnCounterChangedEvent?.Invoke(GetCount());
            analytics.SendUserId(ambientContext.Get()?.UserId.ToString());
        }

        public event System.Action<int> OnCounterChangedEvent;
    }
}
