/*
 * Runs a support chat screen. It connects a ChatClient, passes incoming, paged and deleted
 * messages to callbacks the view assigns, and sends typed text and attached files. Pushed batches
 * go from the client subscription through Subscription and InvokeNewMessages to NewMessages, while
 * PaginateTop and LoadNewMessages read pages from the local data store. connectingState is shared
 * by ConnectToChat, SendMessageSynchronized and the network handlers, and OnCallScatter is raised
 * after it changes. Subscribe and Unsubscribe own the network and technician listeners, and
 * attachments collect in a list until SendMessage uploads and clears them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Chat.ChatData;
using Kontur.Elba.Mobile.Core.Chat.ChatData.Net;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.Business.MainScreen;

namespace Kontur.Elba.Mobile.Core.Business
{
    [ViewModelApiRestrictions(RestrictionType.Chat)]
    public class ChatViewModel : ElbaViewModel, IInitableModel<object>,
        ISingleTopCopyOfScreen
    {
        private readonly ChatClient chatClient;
        private readonly IFilesService filesService;
        private readonly IDialogs dialogs;
        /// <summary>
        /// Held by ConnectToChat and by PaginateTop, so a connect and a history page load never run
        /// at the same time.
        /// </summary>
        private readonly SemaphoreSlim connectSync = new SemaphoreSlim(1);
        private readonly IChatClientDataStore chatClientDataStore;
        /// <summary>
        /// Ids already reported as read, used to skip repeated NotifyMessageRead calls for the same
        /// message; guarded by locking on the set itself.
        /// </summary>
        private readonly HashSet<Guid> readMessagesCache;
        private readonly INetworkAvailability networkAvailability;
        /// <summary>
        /// Downloads and opens chat files; its NewMessages event is routed through
        /// InvokeNewMessages in the constructor.
        /// </summary>
        public readonly ChatViewModelFilesLoader ChatViewModelFilesLoader;
        private readonly IClipboard clipboardManager;
        private readonly SupportEmailHelper supportEmailHelper;
        /// <summary>
        /// Successful attachments waiting for the next SendMessage; SendFiles and Init add to it,
        /// RemoveAttachedFile removes from it, SendMessageSynchronized empties it.
        /// </summary>
        private readonly List<FileAttachResult> attachedFiles;
        /// <summary>
        /// Handles from the network and technician listeners set up in Subscribe; Unsubscribe
        /// disposes them.
        /// </summary>
        private IDisposable whenAvailableDisposable;
        private IDisposable whenUnavailableDisposable;
        private IDisposable technicianChangedSubscription;
        /// <summary>
        /// Raised after connection, search, typing or title state changes, so anything reading
        /// ShowLoadingBlock, LoaderData or Title can refresh.
        /// </summary>
        public event Action OnCallScatter;
        private bool _searchTechnician;
        private readonly MobilePlatform currentPlatform;
        /// <summary>
        /// Gate for the "no technicians" notice: the first such message in a batch clears it, and
        /// the searchTechnician setter sets it again once searching stops.
        /// </summary>
        private bool canAddNoTechniciansMessage = true;
        /// <summary>
        /// Serializes pushed message batches so one batch is fully delivered before the next
        /// starts.
        /// </summary>
        private readonly SemaphoreSlim subscriptionSync = new SemaphoreSlim(1);
        /// <summary>
        /// Lets only one send sequence (connect, upload files, send text) run at a time.
        /// </summary>
        private readonly SemaphoreSlim sendMessageSync = new SemaphoreSlim(1);
        /// <summary>
        /// Id of the first message of the last page handed to the view, used as the anchor for
        /// loading older messages; null until a page or push sets it.
        /// </summary>
        private Guid? topMessageId;

        public ChatViewModel(
            ChatClient chatClient,
            OrganizationRepository organizationRepository,
            IInstallationHistory installationHistory,
            IFilesService filesService,
            IDialogs dialogs,
            IChatClientDataStore chatClientDataStore,
            INetworkAvailability networkAvailability,
            ICurrentPlatformDetector currentPlatformDetector,
            ChatViewModelFilesLoader chatViewModelFilesLoader,
            IApplicationInfo applicationInfo,
            IDeviceInfo deviceInfo,
            IAnalyticsProvider analyticsProvider,
            IOrganizationContext organizationContext, 
            IClipboard clipboardManager, 
            SupportEmailHelper supportEmailHelper) : base()
        {
            this.chatClient = chatClient;
            // Registers two handlers: pushed message batches go to Subscription, and the
            // technician typing flag goes to TechnicianTypingSubscription.
            chatClient.SetSubscription(async messages =>
                {
                    await Subscription(messages);
                },
                TechnicianTypingSubscription);
            // Server-side deletions use the same DeleteMessage as the retry dialog, so the view
            // and the store are both updated.
            chatClient.DeleteMessage += id => DeleteMessage(id);
            attachedFiles = new List<FileAttachResult>();
            this.filesService = filesService;
            this.dialogs = dialogs;
            this.chatClientDataStore = chatClientDataStore;
            this.networkAvailability = networkAvailability;
            this.ChatViewModelFilesLoader = chatViewModelFilesLoader;
            this.clipboardManager = clipboardManager;
            this.supportEmailHelper = supportEmailHelper;
            currentPlatform = currentPlatformDetector.GetPlatform();
            var organization = organizationRepository.Get();
            chatViewModelFilesLoader.NewMessages += InvokeNewMessages;
            // Metadata sent with the chat; entries with unfilled values are dropped, so for
            // example an organization with no KPP sends no "base/kpp" key. Any platform other than
            // Android is reported as "iOS".
            this.chatClient.AdditionalParameters = new Dictionary<string, string>
                {
                    {"base/inn", organization.Inn},
                    {"base/kpp", organization.Kpp},
                    {"base/orgname", organization.FormatName()},
                    {"base/login", installationHistory.LastAccessLogin},
                    {"base/contactPhone", organization.Phone},

                    {"scope/elba/mobileVersion", applicationInfo.GetVersion()},
                    {"scope/elba/mobilePlatform", currentPlatform == MobilePlatform.Android ? "Android" : "iOS"},
                    {"scope/elba/mobilePlatformVersion", deviceInfo.GetOSVersion().EmptyIfNull()},
                    {"scope/elba/mobileDevice", deviceInfo.GetDeviceHumanReadableName().EmptyIfNull()},
                }.Where(x => x.Value.IsFilled())
                    .ToDictionary(x => x.Key, x => x.Value);
            readMessagesCache = new HashSet<Guid>();
            connectingState = ConnectingState.Disconnected;
            // An analytics failure is swallowed so that it cannot stop the screen from being
            // created.
            try
            {
                var organizationId = organizationContext.GetOrDefault();
                analyticsProvider.SendEvent("CHAT", "OPEN", organizationId == null ? "" : organizationId.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows every message while the gate is open, otherwise strips NoTechnicians messages.
        /// Example: a batch [text, NoTechnicians] with the gate open is shown whole and closes the
        /// gate, and a later batch [NoTechnicians] is delivered as an empty array.
        /// </summary>
        public void InvokeNewMessages(ChatMessageView[] messages)
        {
            var messagesToDisplay = canAddNoTechniciansMessage
                ? messages
                : messages.Where(x => x.Type != ChatMessageViewType.NoTechnicians).ToArray();
            if (messages.Any(x => x.Type == ChatMessageViewType.NoTechnicians))
            {
                canAddNoTechniciansMessage = false;
            }
            NewMessages?.Invoke(messagesToDisplay);
            // Rating messages are one-shot: after they are handed to the view they are marked read
            // and removed from the store.
            DeleteRatingMessages(messagesToDisplay);
        }

        /// <summary>
        /// Reports a message as read at most once per cached id; a null id skips the cache but is
        /// still forwarded to the client.
        /// </summary>
        public void MarkAsReadMessage(Guid? id)
        {
            lock (readMessagesCache)
            {
                if (id.HasValue && readMessagesCache.Contains(id.Value))
                {
                    return;
                }
                // Caps memory: once the set holds more than 1000 ids it is emptied, so ids seen
                // earlier can be reported again.
                if (readMessagesCache.Count > 1000)
                {
                    readMessagesCache.Clear();
                }
                if (id.HasValue)
                {
                    readMessagesCache.Add(id.Value);
                }
                chatClient.NotifyMessageRead(id);
            }
        }

        /// <summary>
        /// Moves Disconnected → Connecting → Connected inside ConnectToChat and falls back to
        /// Disconnected when an ElbaWebException is caught.
        /// </summary>
        private ConnectingState connectingState { get; set; }

        public enum ConnectingState
        {
            Disconnected,
            Connecting,
            Connected
        }

        public string Message { get; set; }

        public FileAttachResult[] AttachedFilesArray => attachedFiles.ToArray();

        public IReadOnlyList<FileAttachResult> AttachedFiles => attachedFiles;

        public override string Title { get; set; } = "Чат с поддержкой";

        public bool ShowAttachedFilesSendBlock => !attachedFiles.IsEmpty();

        /// <summary>
        /// Whitespace-only text counts as empty, but pending attachments alone still enable
        /// sending.
        /// </summary>
        public bool EnableSendButton => Message.TrimIfNotNull().IsFilled() ||
                                        ShowAttachedFilesSendBlock;

        public bool ShowUnreadMessagesCounter => chatClient.UnreadMessagesCount > 0;

        public bool ShowLoadingBlock => Connecting || searchTechnician;

        private bool Connecting => connectingState == ConnectingState.Connecting;

        public bool TechnicianTyping { get; private set; }

        private bool searchTechnician
        {
            get { return _searchTechnician; }
            // Clearing the search flag reopens the gate, so a new "no technicians" notice can be
            // shown in a later search.
            set
            {
                _searchTechnician = value;
                if (!_searchTechnician && !canAddNoTechniciansMessage)
                {
                    canAddNoTechniciansMessage = true;
                }
            }
        }

        public bool PaginateInProgress { get; private set; }

        /// <summary>
        /// Counts above 99 are capped: 99 shows "99", and 100 shows "99+".
        /// </summary>
        public string UnreadMessagesCounterText
        {
            get
            {
                var value = chatClient.UnreadMessagesCount;
                if (value <= 99)
                {
                    return value.ToString();
                }
                return "99+";
            }
        }

        /// <summary>
        /// Callbacks assigned by the view; Subscription waits until NewMessages is set before
        /// delivering pushed batches.
        /// </summary>
        public Action<ChatMessageView[]> NewMessages { get; set; }
        public Action<ChatMessageView[]> AddMessagesWithoutScroll { get; set; }
        public Action<Guid[]> DeletedMessages { get; set; }
        public Action OnImagesLoadComplete { get; set; }
        public Action<bool> UpdateTechnecianIsTyping { get; set; }

        public async Task<IActionResult> PaginateTop(Action<ChatMessageView[]> addMessagesCallback)
        {
            // The busy flag is shared with LoadNewMessages, so a call that arrives while either
            // one is running returns at once instead of queueing.
            if (PaginateInProgress)
            {
                return NoActionResult.Instance;
            }
            PaginateInProgress = true;
            await connectSync.WaitAsync();
            try
            {
                // Loads up to 30 messages above topMessageId off the calling thread; a null anchor
                // loads the first page.
                var chatMessageNets = await Task.Run(() => chatClientDataStore.GetMessagesAbove(30, topMessageId));
                // A store with no messages at all gets a locally created welcome message, which
                // also becomes the new top anchor.
                if (chatMessageNets.IsEmpty() && chatClientDataStore.HaveNoMessages)
                {
                    chatMessageNets = new ChatMessageView[] {AddWelcomeMessage()};
                }
                // Only on the first page is the page's last element marked read.
                if (!topMessageId.HasValue && chatMessageNets.Any())
                    MarkAsReadMessage(chatMessageNets.Last().Id);
                // Moves the anchor to the page's first element; an empty page keeps the previous
                // anchor so the next call asks for the same range.
                topMessageId = chatMessageNets.GetSafeOrDefault(0)?.Id ?? topMessageId;
                addMessagesCallback.Invoke(chatMessageNets);
                DeleteRatingMessages(chatMessageNets);
                return NoActionResult.Instance;
            }
            finally
            {
                PaginateInProgress = false;
                connectSync.Release();
            }
        }

        public async Task<IActionResult> LoadNewMessages(Guid lastMessageId)
        {
            if (PaginateInProgress)
            {
                return NoActionResult.Instance;
            }
            PaginateInProgress = true;
            try
            {
                // Loads up to 30 messages below the given id and passes them straight to
                // NewMessages, without the NoTechnicians filter in InvokeNewMessages.
                var chatMessageNets = await Task.Run(() => chatClientDataStore.GetMessagesBelow(30, lastMessageId));
                if (chatMessageNets.Any())
                {
                    NewMessages?.Invoke(chatMessageNets);
                    LoadAllNewImages(chatMessageNets);
                }

                return NoActionResult.Instance;
            }
            finally
            {
                PaginateInProgress = false;
            }
        }

        /// <summary>
        /// Removes rating messages from the store after display so that later pages do not return
        /// them again.
        /// </summary>
        private void DeleteRatingMessages(ChatMessageView[] messages)
        {
            foreach (var id in messages.Where(x => x.Type == ChatMessageViewType.Rating).Select(x => x.Id))
            {
                MarkAsReadMessage(id);
                chatClientDataStore.DeleteMessage(id);
            }
        }

        /// <summary>
        /// Creates a local-only greeting with a fresh id, already marked read, and saves it to the
        /// store.
        /// </summary>
        private ChatElbikMessageView AddWelcomeMessage()
        {
            var message = new ChatElbikMessageView
            {
                Id = Guid.NewGuid(),
                Text = "Привет! Здесь мы ответим на ваши вопросы о работе Эльбы.",
                MessageIsRead = true
            };
            chatClientDataStore.AddMessage(message, null);
            return message;
        }

        public async Task<IActionResult> SendMessage()
        {
            // Returns nothing when there is neither text nor an attachment. Presend runs before
            // waiting for the send lock so the text gets an id immediately, and the input is
            // cleared before the wait.
            var text = Message.TrimSafe();

            if (attachedFiles.IsEmpty() && text.IsNotFilled())
            {
                return NoActionResult.Instance;
            }
            Guid? messageId = null;
            if (text.IsFilled())
            {
                messageId = chatClient.Presend(text);
            }
            Message = string.Empty;
            await sendMessageSync.WaitAsync();
            try
            {
                return await SendMessageSynchronized(messageId, text);
            }
            finally
            {
                sendMessageSync.Release();
            }
        }

        private async Task<IActionResult> SendMessageSynchronized(Guid? messageId, string text)
        {
            // A disconnected chat runs a full ConnectToChat, which subscribes unconditionally
            // because connectOnlyIfActiveIssue defaults to false; a chat in any other state just
            // resubscribes.
            if (connectingState == ConnectingState.Disconnected)
            {
                await ConnectToChat().ConfigureAwait(false);
            }
            else
            {
                await chatClient.SubscribeAsync(true).ConfigureAwait(false);
            }

            // Refreshes the search flag from the chat info before the technician availability
            // check.
            searchTechnician = chatClient.ChatInfo.IsInTechnicianSearching();
            await chatClient.CheckTechniciansAvailable();

            // Files upload in the background and the list is cleared right away, so the next send
            // does not include them again whatever the uploads' outcome.
            foreach (var file in attachedFiles)
            {
                SendFile(file).FireAndForget();
            }
            attachedFiles.Clear();
            if (text.IsFilled())
            {
                // Uses the id from Presend when one was issued and falls back to the overload that
                // takes only the text.
                if (messageId != null)
                {
                    chatClient.SendMessage(messageId.Value, text);
                }
                else
                {
                    chatClient.SendMessage(text);
                }
            }
            // Sending is attempted even while offline; the missing connection is reported only
            // after the message has been handed to the client.
            return networkAvailability.IsAvailable().IsFalse()
                ? (IActionResult) new AlertActionResult("Нет соединения с интернетом")
                : NoActionResult.Instance;
        }

        /// <summary>
        /// Network listeners drive reconnects and title changes. The initial connect runs in the
        /// background and subscribes only if the recent issue history shows an active issue.
        /// </summary>
        public void Subscribe()
        {
            whenAvailableDisposable =
                networkAvailability.WhenAvailable(() => OnNetworkChangedWithState(true));
            whenUnavailableDisposable =
                networkAvailability.WhenUnavailable(() => OnNetworkChangedWithState(false));
            ConnectToChat(true).FireAndForget();
            technicianChangedSubscription = chatClient.SetTechnicianChangedListener(OnTechnicianChanged);
            searchTechnician = chatClient.ChatInfo.IsInTechnicianSearching();
            OnCallScatter?.Invoke();
        }

        public void Unsubscribe()
        {
            // Stops technician, client and network listeners; the network handles are nulled, but
            // the technician handle is only disposed.
            technicianChangedSubscription?.Dispose();
            chatClient.Unsubscribe();
            whenAvailableDisposable?.Dispose();
            whenAvailableDisposable = null;
            whenUnavailableDisposable?.Dispose();
            whenUnavailableDisposable = null;
        }

        public IActionResult CloseChat()
        {
            chatClient.CloseChat();
            return NoActionResult.Instance;
        }

        /// <summary>
        /// Opens a multi-image picker with a camera option, and the picked results are handled by
        /// SendFiles.
        /// </summary>
        public async Task<IActionResult> SendFile()
        {
            return await dialogs
                    .NewImagesMultiselect()
                    .WithCamera(true)
                    .WithAction(results => SendFiles(results))
                    .ShowAsync();
        }

        public bool HasAttachedFiles => attachedFiles.Count > 0;

        public string LoadingText
        {
            get
            {
                // Connecting takes priority over the technician search, and the text is empty when
                // neither is happening.
                if (Connecting)
                {
                    return "Идёт подключение к серверу";
                }
                if (searchTechnician)
                {
                    return "Ищем свободных консультантов";
                }
                return string.Empty;
            }
        }

        public ChatLoaderInfo LoaderData
        {
            get
            {
                // The loading block takes precedence over the typing indicator; the value is null
                // when neither applies.
                if (ShowLoadingBlock)
                {
                    return new ChatLoaderInfo(LoadingText, true);
                }
                if (TechnicianTyping)
                {
                    return new ChatLoaderInfo(true, chatClient.TechnicianInfo.FullName);
                }
                return null;
            }
        }

        public string TechnicianTypingText => chatClient.TechnicianInfo?.FullName + " печатает...";

        /// <summary>
        /// Successful files are attached even when an alert is returned. A failed or empty file
        /// gives an alert listing the collected error messages, or "Попробуйте снова" when there
        /// are none. An oversized file alerts only if nothing failed. Example: [success, large]
        /// attaches one file and shows the size alert.
        /// </summary>
        private IActionResult SendFiles(FileAttachResult[] files)
        {
            var haveFailedFiles = files.Any(x => x.IsFailed || x.IsEmpty);
            var haweLargeFile = files.Any(x => x.IsLarge);
            attachedFiles.AddRange(files.Where(x => x.IsSuccess));
            var errors = files.Where(x => x.AttachStatus != FileAttachResult.Status.Success && x.ErrorMessage.IsFilled()).Select(x => x.ErrorMessage).ToArray();
            var textError = errors.Any() ? string.Join("\n", errors) : "Попробуйте снова";
            if (haveFailedFiles)
            {
                return new AlertActionResult(new AlertData("Не получается прикрепить файл", textError));
            }
            if (haweLargeFile)
            {
                return new AlertActionResult(new AlertData("Не получается прикрепить файл больше 100 Мб", "Загрузите файл меньшего размера"));
            }
            return NoActionResult.Instance;
        }

        public async Task<IActionResult> ClickOnMessage(ChatMessageView chatMessage)
        {
            // User text or file messages in the Error send state open the retry dialog before any
            // other handling.
            if (((chatMessage as ChatUserMessageView)?.MessageSendType == MessageSendType.Error) ||
                ((chatMessage as ChatUserFileMessageView)?.MessageSendType == MessageSendType.Error))
            {
                return await RetrySendDialog(chatMessage);
            }
            var fileMessage = chatMessage as ChatFileView;
            if (fileMessage != null)
            {
                // On iOS, tapping a file message does nothing here; other platforms load it or
                // open it, and a network failure becomes an offline alert.
                if (currentPlatform == MobilePlatform.Ios)
                {
                    return new NoActionResult();
                }
                try
                {
                    return await ChatViewModelFilesLoader.LoadFileFromServerOrOpen(fileMessage, true);
                }
                catch (NetworkUnavailableException)
                {
                    return new AlertActionResult("Нет соединения с интернетом");
                }
            }
            // Tapping the "no technicians" notice leads to the support feedback action.
            return chatMessage is NoTechniciansMessageView ? 
                supportEmailHelper.GetFeedbackActionResult(null) 
                : NoActionResult.Instance;
        }

        public void SetRating(ChatTechnicianRating rating)
        {
            chatClient.SendRating(rating);
        }

        public IActionResult ChangeName()
        {
            return GoTo<ChatSetNameViewModel, ChatSetNameViewModel.Mode>(ChatSetNameViewModel.Mode.ChangeName,
                ScreenHistory.Push);
        }

        public IActionResult RemoveAttachedFile(int index)
        {
            // An out-of-range index is ignored rather than thrown.
            if (index >= 0 && index < attachedFiles.Count)
            {
                attachedFiles.RemoveAt(index);
            }
            return NoActionResult.Instance;
        }

        private void OnTechnicianChanged(TechnicianInfo info, ChatMessageType state)
        {
            // When a technician disconnects and the chat has started searching without the local
            // flag being set, technician availability is checked again in the background after a
            // 500 ms delay.
            if (state == ChatMessageType.TechnicianDisconnected)
            {
                var before = searchTechnician;
                if (chatClient.ChatInfo.IsInTechnicianSearching() && !before)
                {
                    var delay = Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        await chatClient.CheckTechniciansAvailable();
                    });
                    delay.FireAndForget();
                }
            }
            else
            {
                // Any other technician state ends the local search.
                searchTechnician = false;
            }
            OnCallScatter?.Invoke();
        }

        /// <summary>
        /// async void: exceptions from the awaited reconnect are not returned to the network
        /// callback that triggered it.
        /// </summary>
        private async void OnNetworkChangedWithState(bool state)
        {
            Title = state ? "Чат с поддержкой" : "Ожидание сети…";
            // Going offline hides the typing indicator, since no typing updates can arrive.
            if (state.IsFalse())
            {
                TechnicianTyping = false;
            }
            OnCallScatter?.Invoke();
            if (state)
            {
                // Reconnects only a chat that was Connected, again only if there is an active
                // issue; going offline unsubscribes the client but leaves connectingState
                // unchanged.
                if (connectingState == ConnectingState.Connected)
                {
                    await ConnectToChat(true);
                }
            }
            else
            {
                chatClient.Unsubscribe();
            }
        }
        private async Task ConnectToChat(bool connectOnlyIfActiveIssue = false)
        {
            await connectSync.WaitAsync();
            try
            {
                // A chat that is already Connected stays Connected while reconnecting, so a
                // reconnect does not show the loading block.
                if (connectingState != ConnectingState.Connected)
                {
                    connectingState = ConnectingState.Connecting;
                }
                OnCallScatter?.Invoke();
                // Loads up to 5 past issues; the result is whether one of them is active.
                var historyHasActiveIssue = await chatClient.LoadIssuesHistory(5);
                // Subscribes with connect=true unless the caller asked to connect only for an
                // active issue and none was found. The state becomes Connected in both cases.
                var connect = !connectOnlyIfActiveIssue || historyHasActiveIssue;
                await chatClient.SubscribeAsync(connect);
                connectingState = ConnectingState.Connected;
                OnCallScatter?.Invoke();
            }
            catch (ElbaWebException)
            {
                connectingState = ConnectingState.Disconnected;
                OnCallScatter?.Invoke();
            }
            finally
            {
                connectSync.Release();
            }
        }

        private void TechnicianTypingSubscription(bool value)
        {
            TechnicianTyping = value;
            OnCallScatter?.Invoke();
        }

        private async Task Subscription(ChatMessageView[] messages)
        {
            await subscriptionSync.WaitAsync();
            try
            {
                // Polls every 100 ms until the view assigns NewMessages. subscriptionSync stays
                // held during the wait, so later batches queue behind this one.
                while (NewMessages == null)
                {
                    await Task.Delay(100);
                }
                LoadAllNewImages(messages);
                // A push that arrives before any page load sets the top anchor from its first
                // message.
                if (!topMessageId.HasValue)
                {
                    topMessageId = messages.GetSafeOrDefault(0)?.Id;
                }
                InvokeNewMessages(messages);
            }
            finally
            {
                subscriptionSync.Release();
            }
        }

        /// <summary>
        /// Writes the bytes to an app-private file built from a new id and the file name, then
        /// uploads the same bytes under that id.
        /// </summary>
        private async Task SendFile(FileAttachResult file)
        {
            var bytes = file.Bytes;
            var id = Guid.NewGuid();
            using (var fileOpened = CreateStream(id, file.FileName))
            {
                await fileOpened.WriteAsync(bytes, 0, bytes.Length);
            }
            await chatClient.UploadFile(id, bytes, file.FileName);
        }

        private void LoadAllNewImages(ChatMessageView[] chatMessageNet)
        {
            // Runs in the background; only image files are fetched, and OnImagesLoadComplete fires
            // after they load and not when there are none.
            Task.Run(async () =>
            {
                var files = chatMessageNet.OfType<ChatFileView>().Where(x => x.IsImage);
                if (files.IsEmpty()) return;
                await ChatViewModelFilesLoader.LoadFilesFromServer(files);
                OnImagesLoadComplete?.Invoke();
            });
        }

        public void LoadNotLoadedImages(IEnumerable<ChatMessageView> chatMessageNet)
        {
            Task.Run(async () =>
            {
                // Picks only images still in the Default loading state with no bytes, and raises
                // no completion callback.
                var files = chatMessageNet.OfType<ChatFileView>()
                    .Where(x => x.IsImage && x.LoadingState == ChatFileLoadingState.Default &&
                                x.Bytes.IsEmpty());
                if (files.IsEmpty()) return;
                await ChatViewModelFilesLoader.LoadFilesFromServer(files);
            });
        }

        private Task<IActionResult> RetrySendDialog(ChatMessageView chatMessage)
        {
            // Platforms other than Android get a cancelable menu with resend and a highlighted
            // delete item; Android gets an alert with the same two choices.
            if (currentPlatform != MobilePlatform.Android)
            {
                return dialogs
                .NewMenu()
                .AddButtons(new MenuItem("Отправить снова", () => ResendMessage(chatMessage)),
                    new MenuItem("Удалить", () => DeleteMessage(chatMessage.Id), highlightning: true))
                .SetCancelable()
                .ShowAsync();
            }
            return dialogs
                .NewAlert()
                .SetData("Не получилось отправить сообщение", "Попробовать ещё раз?")
                .SetMainButton(new ButtonForAlert("Отправить", () => ResendMessage(chatMessage)))
                .SetHideButton(new ButtonForAlert("Удалить", () => DeleteMessage(chatMessage.Id)))
                .ShowAsync();
        }

        private IActionResult DeleteMessage(Guid messageId)
        {
            // The view is told about the deletion before the message is removed from the store.
            DeletedMessages?.Invoke(new[] { messageId });
            chatClientDataStore.DeleteMessage(messageId);
            return NoActionResult.Instance;
        }

        private async Task<IActionResult> ResendMessage(ChatMessageView chatMessage)
        {
            // Offline resends return an alert without contacting the client.
            if (networkAvailability.IsAvailable().IsFalse())
            {
                return new AlertActionResult("Нет соединения с интернетом");
            }
            var chatUserMessageView = chatMessage as ChatUserMessageView;
            if (chatUserMessageView != null)
            {
                // A text message is resent under its existing id, so it stays the same message for
                // the client.
                chatClient.SendMessage(chatUserMessageView.Id, chatUserMessageView.Text);
                return NoActionResult.Instance;
            }
            var chatUserFileMessageView = chatMessage as ChatUserFileMessageView;
            if (chatUserFileMessageView != null)
            {
                // A file message is resent only when its local copy still exists; otherwise
                // nothing happens and no alert is shown.
                if (!FileExistLocal(chatUserFileMessageView))
                {
                    return NoActionResult.Instance;
                }
                using (var stream = OpenStream(chatUserFileMessageView))
                {
                    var bytes = stream.ReadToEnd();
                    await chatClient.UploadFile(chatUserFileMessageView.Id, bytes, chatUserFileMessageView.ChatFile.OriginalFileName);
                }
            }
            return NoActionResult.Instance;
        }

        private bool FileExistLocal(ChatFileView fileMessage)
        {
            return filesService.Exist(fileMessage.GetFullFilePath(), FileStorageMode.AppPrivate);
        }

        private Stream CreateStream(Guid id, string fileName)
        {
            return filesService.Create(id.GetFullFilePath(fileName), FileStorageMode.AppPrivate);
        }

        private Stream OpenStream(ChatFileView fileMessage)
        {
            return filesService.Open(fileMessage.GetFullFilePath(), FileStorageMode.AppPrivate);
        }

        public void Init(object data)
        {
            // A successful FileAttachResult is attached and a string fills the input; failed files
            // and other data types are ignored.
            switch (data)
            {
                case FileAttachResult file:
                    if (file.AttachStatus != FileAttachResult.Status.Success) break;
                    attachedFiles?.Add(file);
                    break;
                case string text:
                    Message = text;
                    break;
            }
        }

        public ChatFileLoadingState GetFileLoadingState(ChatFileView message)
        {
            return ChatViewModelFilesLoader.GetFileLoadingState(message);
        }

        public bool IsMessageSending(Guid id)
        {
            return chatClient.IsMessageSending(id);
        }

        /// <summary>
        /// Resends one message at a time, and returns silently when offline.
        /// </summary>
        public async Task ResendAllErrorMessages()
        {
            if (networkAvailability.IsAvailable().IsFalse()) return;
            foreach (var chatMessageView in GetAllErrorMessages())
            {
                await ResendMessage(chatMessageView);
            }
        }

        private ChatMessageView[] GetAllErrorMessages()
        {
            // Unsent messages that the client still reports as sending are skipped so they are not
            // sent twice.
            return chatClientDataStore.GetAllNotSentMessages().
                Where(x => IsMessageSending(x.Id).IsFalse()).ToArray();
        }

        public IActionResult CopyMessageToClipboard(ChatMessageView message)
        {
            // Only text messages are copied; other message types leave the clipboard unchanged.
            if (message is ChatTextMessageView textMessage)
                clipboardManager.PutString(textMessage.Text);

            return new NoActionResult();
        }
    }
}
