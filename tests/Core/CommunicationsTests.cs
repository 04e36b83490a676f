/*
 * Drives three core components (the push processor, the local database dumper and the chat
 * background updater) through hand-written doubles that append short strings to one shared list.
 * Each case then compares the joined list with its expected text. Every case builds a fresh
 * in-memory database and stands for a signed-in user only by saving an authentication context with
 * a remember token. The order of entries in the record therefore also fixes the order in which the
 * component calls its collaborators. Doubles for calls a test must never reach throw
 * NotSupportedException, so reaching one fails the case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.BadgeNotifications;
using Kontur.Elba.Mobile.Core.Business.Letters;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Chat.ChatData;
using Kontur.Elba.Mobile.Core.Chat.ChatData.Net;
using Kontur.Elba.Mobile.Core.Business.Szvm;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Infrastructure;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// The rules under the communication jobs: where a tapped push leads, when the chat's background check
    /// notifies, and what the app does with its local database when the server asks.
    /// </summary>
    public class CommunicationsTests
    {
        /// <summary>
        /// A tapped push: an offer with an address opens it, without one the dashboard; a new report raises the badge only
        /// by a positive count and scrolls the task list only to an SZV-M task; a login request is dropped for a signed-out
        /// user; a letter switches to its organization and opens the letters.
        /// </summary>
        [Theory]
        [InlineData(MobilePushNotificationType.SpecialOffer, "{\"Url\":\"https://offer.example/\"}", true, "url https://offer.example/")]
        [InlineData(MobilePushNotificationType.Promo, null, true, "tab DashboardViewModel")]
        [InlineData(MobilePushNotificationType.SpecialOffer, "{\"Url\":null}", true, "tab DashboardViewModel")]
        [InlineData(MobilePushNotificationType.NewReports, "{\"TaskName\":\"Szvm\",\"Year\":2024,\"Month\":5,\"NewTaskCount\":3}", true, "badge 3; go TasksListViewModel to Szvm")]
        [InlineData(MobilePushNotificationType.NewReports, "{\"TaskName\":\"Usn\",\"Year\":2024,\"NewTaskCount\":0}", true, "go TasksListViewModel")]
        [InlineData(MobilePushNotificationType.KdrLine, "{}", true, "tab KdrLineListViewModel")]
        [InlineData(MobilePushNotificationType.UserLoginToOrganization, "{\"SagaToken\":\"s\"}", false, "")]
        [InlineData(MobilePushNotificationType.UserLoginToOrganization, "{\"SagaToken\":\"s\"}", true, "go PushLoginViewModel")]
        [InlineData(MobilePushNotificationType.LetterFromGM, "{\"OrganizationId\":\"3f2504e0-4f89-11d3-9a0c-0305e82c3301\"}", true, "go LetterListViewModel; organization 3f2504e0-4f89-11d3-9a0c-0305e82c3301")]
        public void TappedPushOpensTheScreenOfItsType(MobilePushNotificationType type, string data, bool signedIn, string expected)
        {
            // A new database per case keeps cases independent. The signed-in state depends only on
            // whether the authentication row below exists.
            var database = new InMemoryDatabase();
            if (signedIn)
                database.Save(new AuthenticationContextEntity { Id = Guid.NewGuid(), ApiRememberToken = "token" });
            // Badges, navigator and URL opener all write to this one list, so the expected string
            // also checks order. For example, the SZV-M case must record the badge before the
            // navigation: "badge 3; go TasksListViewModel to Szvm".
            var record = new List<string>();
            var profile = new CurrentProfile(typeof(object));
            // NewOrganizationId is static, so it is reset before each case. Otherwise a value left
            // by the letter case would add an organization entry to whichever case runs next.
            LetterListViewModel.NewOrganizationId = null;
            // The platform is fixed to Android and the PIN double keeps its defaults: not due and
            // in the foreground. There is no abonent, and two arguments are passed as null.
            var processor = new PushNotificationProcessor(new RecordingBadges(record), new TaskListUpdateMarker(), new RecordingNavigator(record),
                new RecordingUrlOpener(record), new PersistentAuthenticationContext(database), new DebugModeDetector(profile),
                new FixedPlatformDetector(MobilePlatform.Android), new PinCode(), null, new SynchronizationTimestamp(new FixedOrganizationContext(Guid.NewGuid()), null),
                new AnalyticsWrapper(null, profile), new NoAbonent());

            // Every case clicks once with the third argument true, so the cases differ only by
            // type, payload and sign-in.
            processor.OnClick(type, data, true);

            // The letter case is observed through this static property rather than through the
            // navigator. It is appended after the click so both effects are compared in one
            // string.
            if (LetterListViewModel.NewOrganizationId != null)
                record.Add("organization " + LetterListViewModel.NewOrganizationId);
            // An empty expected string, as in the signed-out login case, means no badge,
            // navigation or URL call happened at all.
            Assert.Equal(expected, string.Join("; ", record));
        }

        /// <summary>
        /// The server's ask for the local database: a downgrade tells the server first, then drops the organization's
        /// queued changes, reloads everything once and opens the upgrade screen (nothing is dropped when telling fails);
        /// the analytics copy uploads the file; the collect one uploads, then drops; without a file nothing is uploaded or
        /// dropped.
        /// </summary>
        [Theory]
        [InlineData(LocalDatabaseAction.DowngradeDatabase, true, false, "executed; dropped")]
        [InlineData(LocalDatabaseAction.DowngradeDatabase, true, true, "")]
        [InlineData(LocalDatabaseAction.AnalyticsDatabase, true, false, "uploaded 4")]
        [InlineData(LocalDatabaseAction.CollectDatabaseForAnalytics, true, false, "uploaded 4; dropped")]
        [InlineData(LocalDatabaseAction.CollectDatabaseForAnalytics, false, false, "")]
        [InlineData(LocalDatabaseAction.None, true, false, "")]
        public async Task DatabaseActionAskedByTheServer(LocalDatabaseAction action, bool fileExists, bool executedFails, string expected)
        {
            // The scope ties saved entities to this organization, so the queued task below belongs
            // to the organization whose changes a downgrade drops.
            var organizationId = Guid.NewGuid();
            var database = new InMemoryDatabase();
            var scope = new OrganizationScope(database, new FixedOrganizationContext(organizationId));
            // The absence of this task after Execute is the only sign of a drop that the
            // assertions check.
            scope.Save(new SynchronizationTaskEntity { Id = Guid.NewGuid(), Key = "queued" });
            var record = new List<string>();
            // The upload double records "uploaded N" with the byte count and records "executed",
            // or throws IOException before recording when executedFails is set. The file double
            // always yields four bytes, hence "uploaded 4". The fullscreen executor records "go"
            // plus the view model and the history.
            var dumper = new LocalDatabaseDumper(new RecordingUploadApi(record, executedFails), new FixedDatabaseFile(fileExists), new IgnoringLog(),
                new RecordingFullscreenExecutor(record), scope);

            // The failing-downgrade case awaits this directly and still expects an empty record,
            // so Execute must complete without throwing when ActionExecuted throws.
            await dumper.Execute(action);

            // "Dropped" is judged from database state rather than from the record, because the
            // dumper records nothing itself when it removes the queue.
            var dropped = !database.Select<SynchronizationTaskEntity>().ToArray().Any();
            // The upgrade screen with Reset history must open exactly when the queue was dropped.
            // That is why navigation is checked here and filtered out of the expected string
            // below.
            Assert.Equal(dropped, record.Contains("go DatabaseUpgradeViewModel Reset"));
            // NeedReloadAllData is true on its first read only after a drop, and the next line
            // expects false on a second read. Reading the flag therefore consumes it, which gives
            // "reloads everything once".
            Assert.Equal(dropped, dumper.NeedReloadAllData());
            Assert.False(dumper.NeedReloadAllData());
            // Appending "dropped" after the recorded entries encodes the order. A downgrade must
            // record "executed" before dropping, and when telling the server fails neither
            // happens. Collect gives "uploaded 4; dropped", analytics only "uploaded 4", and a
            // missing file or None gives nothing.
            Assert.Equal(expected, string.Join("; ", record.Where(x => !x.StartsWith("go ")).Concat(dropped ? new[] { "dropped" } : new string[0])));
        }

        /// <summary>
        /// The chat's check in the background: a technician's answer to a signed-in user shows a notification
        /// with its text and a direct reply; when the PIN is due and the app is not in front it hides the text and offers
        /// no reply; while the PIN is being entered it shows nothing; a closed chat or a signed-out user stops the
        /// checks, an open one keeps them frequent.
        /// </summary>
        [Theory]
        [InlineData(true, true, false, true, false, "notify Чат с поддержкой: Добрый день; next Frequent")]
        [InlineData(true, true, true, false, false, "notify Чат с поддержкой: Новое сообщение в чате pin; next Frequent")]
        [InlineData(true, true, true, false, true, "next Frequent")]
        [InlineData(false, true, false, true, false, "next Never")]
        [InlineData(true, false, false, true, false, "next Never")]
        public async Task BackgroundChatCheckNotifiesBySignInAndPin(bool issueOpen, bool signedIn, bool pinDue, bool foreground, bool enteringPin, string expected)
        {
            // As in the push test, the user counts as signed in only when this authentication row
            // exists.
            var database = new InMemoryDatabase();
            if (signedIn)
                database.Save(new AuthenticationContextEntity { Id = Guid.NewGuid(), ApiRememberToken = "token" });
            var record = new List<string>();
            // The store holds one issue whose Closed flag is the inverse of issueOpen. Its time is
            // now, so the answered message is newer than nothing the store already has.
            var store = new ChatStore { LastChatInfo = new ChatInfo { IssueId = Guid.NewGuid(), Closed = !issueOpen, LastMessageTime = DateTime.Now } };
            // The chat API double answers with one technician message, and the delegate argument
            // always returns true. The two nulls are collaborators these cases pass as null.
            var client = new ChatClient(new AnsweringChat(), () => true, store, null, null, new IgnoringLog());
            // The PIN double turns the case flags into the service's answers: Due feeds
            // NeedToShow, Foreground feeds IsForeground, and enteringPin feeds IsWaitingPinCode.
            var updater = new ChatBackgroundMessagesUpdater(new PinCode { Due = pinDue, Foreground = foreground, IsWaitingPinCode = enteringPin },
                client, new PersistentAuthenticationContext(database), new RecordingChatPushSender(record));

            // The returned schedule is not recorded by any double, so the test appends it itself
            // to check it together with the notification.
            var next = await updater.UpdateMessagesAsync();

            // For example, the closed-issue case and the signed-out case both end with "next
            // Never" and send nothing. The PIN-entry case sends nothing but keeps "next Frequent".
            record.Add("next " + next);
            Assert.Equal(expected, string.Join("; ", record));
        }

        // ---- doubles ----

        private class AnsweringChat : IChatNetApi
        {
            /// <summary>
            /// This is the only API member the background check may call. Its content "Добрый день"
            /// is the notification text expected when no PIN is due.
            /// </summary>
            public Task<ChatMessageResponse[]> GetMessages(ChatInfo chatInfo, CancellationToken cancellationToken)
            {
                return Task.FromResult(new[] { new ChatMessageResponse { Id = Guid.NewGuid(), CreationTime = DateTime.Now, TextMessageType = "TechnicianMessage", Content = "Добрый день" } });
            }

            /// <summary>
            /// All other members throw, so any call the background check should not make fails the
            /// case.
            /// </summary>
            public Task<ChatInfo> ConnectToChat(string userName, Dictionary<string, string> additionalParameters) => throw new NotSupportedException();
            public Task<MobileGetPortalIdResult> TryGetPortalIdOrNull() => throw new NotSupportedException();
            public Task<ChatInfo> UpdatePortalId(ChatInfo chatInfo) => throw new NotSupportedException();
            public Task<ChatIssues> GetIssuesForTopic(ChatInfo chatInfo) => throw new NotSupportedException();
            public Task<ChatIssueStatus> GetIssueStatus(ChatInfo chatInfo) => throw new NotSupportedException();
            public Task<int> GetAvailableTechnicianCount(ChatInfo chatInfo) => throw new NotSupportedException();
            public Task<ChatMessageResponse[]> GetManyIssuesMessages(ChatInfo chatInfo, IEnumerable<Guid> issuesIds, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task SendMessage(ChatInfo chatInfo, string message, Guid id) => throw new NotSupportedException();
            public Task ChangeName(ChatInfo chatInfo, string name) => throw new NotSupportedException();
            public Task<bool> IsTechnicianIsTyping(ChatInfo chatInfo) => throw new NotSupportedException();
            public Task SendRating(ChatInfo chatInfo, ChatTechnicianRating rating) => throw new NotSupportedException();
            public Task<FileUploadResult> UploadFile(ChatInfo chatInfo, byte[] bytes, string fileName) => throw new NotSupportedException();
            public Task SendFileLink(ChatInfo chatInfo, FileUploadResult file, Guid id) => throw new NotSupportedException();
            public Task<byte[]> DownloadFile(ChatInfo chatInfo, string fileLink) => throw new NotSupportedException();
        }

        private class ChatStore : IChatClientDataStore
        {
            /// <summary>
            /// LastChatInfo is the only state this store keeps; the unread count stays 0 and
            /// HaveNoMessages stays true whatever is added.
            /// </summary>
            public ChatInfo LastChatInfo { get; set; }
            public int UnreadMessagesCount => 0;
            public event Action<int> UnreadMessagesCountChanged;
            public bool HaveNoMessages => true;
            /// <summary>
            /// Adding a message raises the change event with 1 even though UnreadMessagesCount
            /// keeps returning 0.
            /// </summary>
            public void AddMessage(ChatMessageView message, long? insertTimestamp) => UnreadMessagesCountChanged?.Invoke(1);
            public void DeleteMessage(Guid id) { }
            public void MarkAsRead(Guid? id) { }
            public ChatMessageView[] GetMessagesAbove(int count, Guid? topMessageId) => new ChatMessageView[0];
            public ChatMessageView[] GetMessagesBelow(int count, Guid lastMessageId) => new ChatMessageView[0];
            public IEnumerable<ChatMessageView> GetAllNotSentMessages() => new ChatMessageView[0];
        }

        private class RecordingChatPushSender : IChatMessagePushSender
        {
            private readonly List<string> record;

            public RecordingChatPushSender(List<string> record)
            {
                this.record = record;
            }

            /// <summary>
            /// Records "notify title: text", plus " pin" when hasPinCode is true. The PIN-due case
            /// therefore reads "... Новое сообщение в чате pin".
            /// </summary>
            public void Send(string title, string text, bool hasPinCode, Guid lastMessageId) => record.Add("notify " + title + ": " + text + (hasPinCode ? " pin" : ""));
        }

        private class RecordingNavigator : IScreenNavigator
        {
            private readonly List<string> record;

            public RecordingNavigator(List<string> record)
            {
                this.record = record;
            }

            /// <summary>
            /// The full overload forwards only the type, history and data, so every presentation
            /// flag is ignored and both overloads record the same way.
            /// </summary>
            public void GoTo(Type targetViewModelType, ScreenHistory historyAction = ScreenHistory.Push, object data = null, Action<object> callback = null,
                bool isFullscreen = false, bool firstStart = false, bool forceScreenOpening = false, bool animation = true, bool isModal = false,
                bool forBackPressed = false, bool remainOverlays = false, bool hideAllNotFullscreenOverlays = false)
            {
                GoTo(targetViewModelType, historyAction, data);
            }

            public void GoTo(Type targetViewModelType, ScreenHistory history, object dataSource)
            {
                // Only task list input carries a scroll target, which adds " to" and the target's
                // name. Other data, or none, records the bare view model name.
                var scrollTo = (dataSource as TasksListViewModel.TasksListViewModelInput)?.ScrollToMobileTaskIdentity;
                record.Add("go " + targetViewModelType.Name + (scrollTo == null ? "" : " to " + scrollTo.Name));
            }

            public void GoToTab(Type tabViewModel) => record.Add("tab " + tabViewModel.Name);

            public void Close() => record.Add("close");

            public void CloseCurrentAndPreviousScreens(int actionResultSkipScreens) => record.Add("close " + actionResultSkipScreens);

            public void GotoDashboardAndShowAlert(string userExceptionText) => record.Add("dashboard " + userExceptionText);
        }

        private class RecordingUrlOpener : IUrlOpener
        {
            private readonly List<string> record;

            public RecordingUrlOpener(List<string> record)
            {
                this.record = record;
            }

            /// <summary>
            /// Records the URL itself, so an offer with an address shows as "url" plus that
            /// address.
            /// </summary>
            public void OpenUrl(string url, bool clearTask = false, bool openInApp = true, bool skipCurrentScreen = false, bool removeAuthorizationPage = false) => record.Add("url " + url);

            /// <summary>
            /// The delegate overload records only "url" and never invokes the delegate.
            /// </summary>
            public Task OpenUrl(Func<Task<string>> getUrlDelegate, bool clearTask = false, bool openInApp = true, bool skipCurrentScreen = false, bool removeAuthorizationPage = false)
            {
                record.Add("url");
                return Task.CompletedTask;
            }
        }

        private class RecordingBadges : IBadgeCounterRepository
        {
            private readonly List<string> record;

            public RecordingBadges(List<string> record)
            {
                this.record = record;
            }

            public event Action CounterChanged;

            /// <summary>
            /// Records every saved count, whatever the counter type or organization, and raises
            /// CounterChanged as a real repository would.
            /// </summary>
            public void Save(BadgeCounterType badgeCounterType, int count, Guid? customOrganization = null)
            {
                record.Add("badge " + count);
                CounterChanged?.Invoke();
            }

            /// <summary>
            /// Always reports zero, so the processor never sees an earlier badge count.
            /// </summary>
            public int GetCount(BadgeCounterType badgeCounterType, Guid? customOrganization = null) => 0;

            public IDictionary<Guid, int> GetCountForAllOrganizations(BadgeCounterType badgeCounterType) => new Dictionary<Guid, int>();
        }

        private class PinCode : IPinCodeService
        {
            public bool Due { get; set; }
            /// <summary>
            /// Defaults to true, so the push test, which sets nothing, runs with the app in front.
            /// </summary>
            public bool Foreground { get; set; } = true;
            public bool IsWaitingPinCode { get; set; }
            public bool NeedToShow() => Due;
            public bool IsFingerprintAvailable() => false;
            public void ShowFingerprintIfNeed() { }
            public void HidePinCodeIfNeed() { }
            public bool IsForeground() => Foreground;
        }

        private class NoAbonent : IAbonentContext
        {
            /// <summary>
            /// No abonent and no user type are ever known.
            /// </summary>
            public Guid? GetOrDefault() => null;
            public MobileUserType? GetUserType() => null;
        }

        private class RecordingUploadApi : IDatabaseUploadApi
        {
            private readonly List<string> record;
            private readonly bool executedFails;

            public RecordingUploadApi(List<string> record, bool executedFails)
            {
                this.record = record;
                this.executedFails = executedFails;
            }

            public Task UploadFile(byte[] databaseBytes)
            {
                // Records the length of the uploaded bytes, which is 4 from the file double.
                record.Add("uploaded " + databaseBytes.Length);
                return Task.CompletedTask;
            }

            public Task ActionExecuted()
            {
                // Throws before recording, so a failed notice leaves no "executed" entry.
                if (executedFails)
                    throw new IOException("no network");
                record.Add("executed");
                return Task.CompletedTask;
            }

            /// <summary>
            /// Not reached by the tests, which pass the action to Execute themselves.
            /// </summary>
            public Task<LocalDatabaseAction> GetLocalDatabaseAction() => Task.FromResult(LocalDatabaseAction.None);
        }

        private class FixedDatabaseFile : IDatabaseFileManager
        {
            public FixedDatabaseFile(bool exists)
            {
                Exist = exists;
            }

            public string FullFileName => "database.db3";
            public bool Exist { get; }
            /// <summary>
            /// Each call returns a new four-byte stream, so repeated reads see the same content.
            /// </summary>
            public Stream OpenReadStream() => new MemoryStream(new byte[] { 1, 2, 3, 4 });
        }

        private class RecordingFullscreenExecutor : IActionResultExecutor<GoToFullscreenActionResult>
        {
            private readonly List<string> record;

            public RecordingFullscreenExecutor(List<string> record)
            {
                this.record = record;
            }

            /// <summary>
            /// Records the target view model's name and the history, for example "go
            /// DatabaseUpgradeViewModel Reset".
            /// </summary>
            public void Execute(GoToFullscreenActionResult actionResult) => record.Add("go " + actionResult.TargetViewModel.Name + " " + actionResult.ScreenHistory);
        }

        private class IgnoringLog : ILog
        {
            /// <summary>
            /// Discards every message, so logged failures leave no trace in any record.
            /// </summary>
            public void Debug(string message, Exception exception) { }
            public void Debug(string format, params object[] args) { }
            public void Error(string message, Exception exception) { }
            public void Error(string format, params object[] args) { }
            public void Info(string message, Exception exception) { }
            public void Info(string format, params object[] args) { }
            public void Warning(string message, Exception exception = null) { }
        }
    }
}
