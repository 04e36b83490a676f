/*
 * Runs a client-side support chat session. It sends text and file messages, polls the server for
 * new messages and for whether the technician is typing, loads messages of earlier closed issues,
 * tracks which technician is connected, saves every message view to a data store and pushes views
 * to a subscriber callback. Network work mostly goes through LockIt, which runs one action at a
 * time on a single-permit semaphore. When asked, LockIt first opens a new chat, and on
 * RestartChatException it reconnects and retries once. Chat state lives in the store behind the
 * ChatInfo property: callers read it into a local, change it, then assign it back. Polling starts
 * only after SetSubscription and then SubscribeAsync, and Unsubscribe stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Chat.ChatData;
using Kontur.Elba.Mobile.Core.Chat.ChatData.MessageContent;
using Kontur.Elba.Mobile.Core.Chat.ChatData.Net;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Chat
{
    public class ChatClient
    {
        private readonly IChatNetApi chatNetApi;
        /// <summary>
        /// Checked at the moment it is needed, both to choose the Sending or Offline state of a new
        /// view and to turn failures into NetworkUnavailableException.
        /// </summary>
        private readonly Func<bool> networkIsAvailable;
        private readonly IChatClientDataStore chatClientDataStore;
        private readonly DriveTokenStore driveTokenStore;
        private readonly ChatUserNameStore chatUserNameStore;
        private readonly ILog log;
        /// <summary>
        /// Ids of messages with a send in progress, read by IsMessageSending. Every access locks
        /// the set itself, because senders and the caller can touch it from different threads.
        /// </summary>
        private readonly HashSet<Guid> currentSendingMessages;
        /// <summary>
        /// Result of the previous typing poll. While it is true, the next poll waits at most 7
        /// seconds for an answer.
        /// </summary>
        private bool lastTechnicianTypingValue;

        /// <summary>
        /// Backed by the data store, so the state outlives this object. Only the setter takes
        /// chatInfoSync; the getter reads the store directly.
        /// </summary>
        public ChatInfo ChatInfo
        {
            get => chatClientDataStore.LastChatInfo;
            private set
            {
                lock (chatInfoSync)
                    chatClientDataStore.LastChatInfo = value;
            }
        }

        public TechnicianInfo TechnicianInfo
        {
            // Falls back to TechnicianInfo.Empty when there is no chat, so readers such as
            // ConvertMessage get an object instead of null.
            get => ChatInfo?.TechnicianInfo ?? TechnicianInfo.Empty;
            // Writes through ChatInfo so the store sees the change. This needs a non-null
            // ChatInfo.
            private set
            {
                var chatInfo = ChatInfo;
                chatInfo.TechnicianInfo = value;
                ChatInfo = chatInfo;
            }
        }

        private readonly object chatInfoSync = new object();
        /// <summary>
        /// True while the two polling loops started by DoSubscribe should keep running. Each loop
        /// checks it before every iteration.
        /// </summary>
        private bool Subscribed { get; set; }
        /// <summary>
        /// Set by SubscribeAsync and cleared by Unsubscribe. While it is false, AddMessages does
        /// not push to Subscription, so Presend and UploadFile push new views themselves.
        /// </summary>
        private bool CanBeSubscribed { get; set; }
        
        /// <summary>
        /// Replaced on each DoSubscribe and cancelled by Unsubscribe, which makes the polling calls
        /// throw TaskCanceledException.
        /// </summary>
        private CancellationTokenSource SubscribeCancellationTokenSource { get; set; }
        /// <summary>
        /// Replaced on each history load that has issues to fetch, and cancelled by Unsubscribe.
        /// </summary>
        private CancellationTokenSource LoadHistoryCancellationTokenSource { get; set; }
        private Action<ChatMessageView[]> Subscription { get; set; }
        private Action<bool> TechnicianTypingSubscription { get; set; }

        /// <summary>
        /// Called when the server rejects a message id, so the view under the old id can be removed
        /// before the message is sent again under a new id.
        /// </summary>
        public Action<Guid> DeleteMessage { get; set; }

        
        private Action<TechnicianInfo, ChatMessageType> OnTechnicianChanged { get; set; }
        
        /// <summary>
        /// Passed to ConnectToChat each time RestartChat opens a new chat.
        /// </summary>
        public Dictionary<string, string> AdditionalParameters { private get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// One permit, so LockIt actions and DownloadFile never overlap.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        
        public int UnreadMessagesCount => chatClientDataStore?.UnreadMessagesCount ?? 0;

        public ChatClient(IChatNetApi chatNetApi, Func<bool> networkIsAvailable, IChatClientDataStore chatClientDataStore, DriveTokenStore driveTokenStore, ChatUserNameStore chatUserNameStore, ILog log)
        {
            this.chatNetApi = chatNetApi;
            this.networkIsAvailable = networkIsAvailable;
            this.chatClientDataStore = chatClientDataStore;
            this.driveTokenStore = driveTokenStore;
            this.chatUserNameStore = chatUserNameStore;
            this.log = log;
            currentSendingMessages = new HashSet<Guid>();
        }

        public void NotifyMessageRead(Guid? id)
        {            
            chatClientDataStore?.MarkAsRead(id);
        }

        /// <summary>
        /// Keeps only one listener and replaces any earlier one. Disposing the result clears the
        /// listener, even if another was set after it.
        /// </summary>
        public IDisposable SetTechnicianChangedListener(Action<TechnicianInfo, ChatMessageType> listener)
        {
            OnTechnicianChanged = listener;
            return new ActionDisposable(() => OnTechnicianChanged = null);
        }

        /// <summary>
        /// Replaces both callbacks. Set them before SubscribeAsync, because DoSubscribe only starts
        /// when Subscription is non-null.
        /// </summary>
        public void SetSubscription(
                Action<ChatMessageView[]> subscription,
                Action<bool> technicianTypingSubscription
            )
        {
            Subscription = subscription;
            TechnicianTypingSubscription = technicianTypingSubscription;
        }

        /// <param name="message">Текст сообщения</param>
        public void SendMessage(string message)
        {            
            SendMessage(Guid.NewGuid(), message);
        }

        /// <summary>
        /// Registers a message locally without sending it and returns its id for a later
        /// SendMessage(id, message). The view is Offline if the network is down at this moment.
        /// </summary>
        public Guid Presend(string message)
        {
            Guid id = Guid.NewGuid();
            AddSendingMessage(id);
            var messageView = new ChatUserMessageView { Text = message, Id = id, MessageSendType = networkIsAvailable() ? MessageSendType.Sending : MessageSendType.Offline };
            AddMessage(messageView);
            // AddMessage pushes to Subscription only when CanBeSubscribed is true, so the view is
            // pushed here directly when it is false.
            if (!CanBeSubscribed)
                Subscription?.Invoke(new[]{ messageView });

            return id;
        }

        /// <summary>
        /// Queues unpausing the chat, marks the id as sending and saves a Sending view. The network
        /// send is then queued under LockIt with chat restart, so a chat is opened first if there
        /// is no open issue. The method returns before the send completes.
        /// </summary>
        public void SendMessage(Guid id, string message)
        {            
            UnpauseChatInner();
            AddSendingMessage(id);
            AddMessage(new ChatUserMessageView { Text = message, Id = id, MessageSendType = MessageSendType.Sending });

            LockIt(async () =>
            {
                try
                {                    
                    await chatNetApi.SendMessage(ChatInfo, message, id);                    
                }
                catch (ChangeChatMessageIdException ex)
                {
                    log.Warning("ChangeChatMessageIdException", ex);
                    RemoveSendingMessage(id);

                    DeleteMessage.Invoke(id);

                    // Presend marks the new id as sending and publishes its view. The next two
                    // lines store it again in the Sending state.
                    id = Presend(message);
                    AddSendingMessage(id);
                    AddMessage(new ChatUserMessageView { Text = message, Id = id, MessageSendType = MessageSendType.Sending });

                    await chatNetApi.SendMessage(ChatInfo, message, id);                    
                }
            }, true, e => {
                RemoveSendingMessage(id);
                AddMessage(new ChatUserMessageView { Text = message, Id = id, MessageSendType = MessageSendType.Error });
                return true;
            }).FireAndForget();

        }
        
        public bool IsMessageSending(Guid id)
        {
            lock (currentSendingMessages)
                return currentSendingMessages.Contains(id);
        }

        private void AddSendingMessage(Guid id)
        {
            lock (currentSendingMessages)
                currentSendingMessages.Add(id);
        }

        private void RemoveSendingMessage(Guid id)
        {
            lock (currentSendingMessages)
                currentSendingMessages.Remove(id);
        }

        /// <summary>
        /// Only acts when a chat with an open issue exists. The name is saved locally at once, then
        /// sent under the lock without reconnecting. With no handler given, LockIt logs any failure
        /// and swallows it.
        /// </summary>
        public void ChangeName(string name)
        {
            var chatInfo = ChatInfo;
            if (chatInfo is null)
                return;

            if (!chatInfo.IssueId.HasValue)
                return;
            
            chatInfo.UserName = name;
            ChatInfo = chatInfo;

            LockIt(() => chatNetApi.ChangeName(ChatInfo, name), false).FireAndForget();
            
        }

        /// <summary>
        /// Loads messages of closed issues not fetched before and returns whether an open issue
        /// exists. With no ChatInfo, a closed placeholder is used. Example: the server lists closed
        /// issues [A,B,C,D], A is already known and count is 2. Except leaves [B,C,D], TakeLast
        /// gives [C,D], and ClosedIssuesId becomes [A,C,D].
        /// </summary>
        public async Task<bool> LoadIssuesHistory(int count)
        {
            var chatInfo = ChatInfo ?? new ChatInfo { Closed = true, };
            // Without an access token, the portal call supplies one; both values stay null if it
            // returns null.
            if (chatInfo.AccessToken is null)
            {
                var getPortalIdResult = await chatNetApi.TryGetPortalIdOrNull();
                chatInfo.AccessToken = getPortalIdResult?.AccessToken;
                chatInfo.AuthSid = getPortalIdResult?.AuthSid;
            }
            var resIssues = await chatNetApi.GetIssuesForTopic(chatInfo);
            IEnumerable<Guid> ids = chatInfo.ClosedIssuesId is null
                ? resIssues?.ClosedIssuesId?.TakeLast(count)
                : resIssues?.ClosedIssuesId?.Except(chatInfo.ClosedIssuesId).TakeLast(count);
            if (ids != null && ids.Any())
            {
                LoadHistoryCancellationTokenSource = new CancellationTokenSource();
                var res = await chatNetApi.GetManyIssuesMessages(chatInfo, ids, LoadHistoryCancellationTokenSource.Token);
                chatInfo.ClosedIssuesId = chatInfo.ClosedIssuesId == null ? ids.ToArray() : chatInfo.ClosedIssuesId.Concat(ids).ToArray();
                ChatInfo = chatInfo;
                // IssueClosed entries are dropped, because converting them would close the current
                // chat and add a rating view for an old issue.
                var messages = res.Where(p => p.MessageType != ChatMessageType.IssueClosed)
                    .SelectMany(p => ConvertChatMessage(p, true)).Where(x=>x!= null).ToArray();
                if (!messages.IsEmpty())
                {
                    // History views are saved as read, with the insert timestamp set to the
                    // message time in ticks, and are not pushed to Subscription.
                    AddMessages(messages, invokeSubscription: false, insertTimestampEqualsMessageDateTime: true);
                }
            }
            // With a token, the server's answer decides. IssueId is set to the open issue, or
            // cleared when none is open.
            if (chatInfo.AccessToken != null)
            {
                chatInfo.IssueId = resIssues?.OpenIssueExists == true ? resIssues.OpenIssueId : null;
                ChatInfo = chatInfo;
                return resIssues?.OpenIssueExists == true;
            }

            // Without a token, the answer falls back to the local Closed flag.
            return !chatInfo.Closed;
        }

        /// <summary>
        /// Under the lock, and when restartChat is true, a chat is first opened if none is open.
        /// The !Subscribed check stops a second pair of polling loops from starting when
        /// RestartChat has already started them.
        /// </summary>
        public async Task SubscribeAsync(bool restartChat)
        {
            await LockIt(() =>
            {
                CanBeSubscribed = true;
                if (!Subscribed && Subscription != null)
                    DoSubscribe();
                
                return Task.FromResult(true);                
            }, restartChat);
        }

        /// <summary>
        /// Does not wait for the semaphore. Any exception from Cancel is ignored. The loops end on
        /// their next check of the token or of Subscribed.
        /// </summary>
        public void Unsubscribe()
        {
            try
            {
                SubscribeCancellationTokenSource?.Cancel();
                LoadHistoryCancellationTokenSource?.Cancel();
            }
            catch (Exception)
            {
                // ignored
            }

            Subscribed = false;
            CanBeSubscribed = false;
        }

            
        /// <summary>
        /// Waits on the semaphore itself instead of using LockIt, so there is no reconnect and no
        /// retry. Failures become NetworkUnavailableException when offline, otherwise
        /// InvalidHttpStatusCodeException wrapping the cause.
        /// </summary>
        public async Task<byte[]> DownloadFile(ChatFile chatMessageChatFile)
        {
            try
            {
                await semaphore.WaitAsync();
                return await chatNetApi.DownloadFile(ChatInfo, chatMessageChatFile.FileLink);
            }
            catch (Exception ex)
            {
                if (!networkIsAvailable())
                    throw new NetworkUnavailableException();

                log.Warning("Ошибка загрузки файла", ex);                
                throw new InvalidHttpStatusCodeException(ex.Message, ex);
                
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Shows the file at once, keeping the bytes only for images, then uploads it and sends the
        /// link under the lock with chat restart. Upload or link failures turn the view into Error
        /// and are not rethrown. A failure while reconnecting is left to LockIt's default handling.
        /// </summary>
        public async Task UploadFile(Guid id, byte[] bytes, string fileName)
        {
            var chatFile = new ChatFile { FileSizeInBytes = bytes.Length, OriginalFileName = fileName, };
            
            var chatMessageView = new ChatUserFileMessageView(chatFile) { Id = id, MessageSendType = networkIsAvailable() ? MessageSendType.Sending : MessageSendType.Offline};
            AddSendingMessage(id);
            if (chatMessageView.IsImage)
                chatMessageView.Bytes = bytes;
            AddMessage(chatMessageView);
            if (!CanBeSubscribed)
                Subscription?.Invoke(new[]{ chatMessageView });

            await LockIt(async() =>
            {
                try
                {                    
                    var chatInfo = ChatInfo;
                    var uploadResource = await chatNetApi.UploadFile(chatInfo, bytes, fileName);
                    await chatNetApi.SendFileLink(chatInfo, uploadResource, id);
                }
                catch (Exception)
                {
                    RemoveSendingMessage(id);
                    AddMessage(new ChatUserFileMessageView(chatFile) { Id = id, MessageSendType = MessageSendType.Error });
                }
            });
        }

        /// <summary>
        /// Returns only after the upload has finished or been marked as Error.
        /// </summary>
        public async Task<Guid> UploadFile(byte[] bytes, string fileName)
        {
            Guid id = Guid.NewGuid();
            await UploadFile(id, bytes, fileName);
            return id;
        }

        /// <summary>
        /// Sent only when the current technician has an Id, and without reconnecting.
        /// </summary>
        public void SendRating(ChatTechnicianRating rating)
        {
            LockIt(async () =>
            {
                if (TechnicianInfo?.Id != null)
                    await chatNetApi.SendRating(ChatInfo, rating);
            }, false).FireAndForget();
        }
        
        public void CloseChat()
        {
            CloseChatInner();
        }
        
        /// <summary>
        /// The lock keeps the store writes and subscriber calls of one batch from mixing with
        /// another caller's batch, since the polling loop and senders both add messages. The insert
        /// timestamp is the message time in ticks only when asked; otherwise null is passed to the
        /// store.
        /// </summary>
        private void AddMessages(ChatMessageView[] messages, bool saveToDatabase = true, bool insertTimestampEqualsMessageDateTime = false, bool invokeSubscription = true)
        {
            lock (addMessageLockObject)
            {
                if (saveToDatabase)
                    foreach (var message in messages)
                        chatClientDataStore.AddMessage(message, insertTimestampEqualsMessageDateTime ? message.Date.Ticks : (long?)null);
                if (CanBeSubscribed && invokeSubscription)
                    Subscription?.Invoke(messages);
            }
        }
        private void AddMessage(ChatMessageView message)
        {
            AddMessages(new[] { message });
        }

        /// <summary>
        /// Queued under the lock without reconnecting. Clearing Subscribed ends both polling loops
        /// after their current iteration. ChatInfo must be non-null here.
        /// </summary>
        private void CloseChatInner()
        {
            LockIt(() =>
            {
                Subscribed = false;

                var chatInfo = ChatInfo;
                chatInfo.SetClosed(true);
                ChatInfo = chatInfo;


                return Task.FromResult(true);
            }, restartChat: false).FireAndForget();
        }

        /// <summary>
        /// Closed chats are left alone. Clearing Paused lets GetLastMessagesIfCan poll again.
        /// </summary>
        private void UnpauseChatInner()
        {
            LockIt(() =>
            {
                var chatInfo = ChatInfo;
                if (chatInfo.Closed)
                    return Task.FromResult(true);

                chatInfo.SetPaused(false);
                ChatInfo = chatInfo;

                return Task.FromResult(true);
            }, restartChat: false).FireAndForget();
        }

        /// <summary>
        /// Starts two background loops that share one new token: one for messages and one for
        /// typing. Passing the token to StartNew prevents a loop from starting if cancellation
        /// comes first. Once started, a loop ends when Subscribed turns false or when a call throws
        /// after cancellation.
        /// </summary>
        private void DoSubscribe()
        {
            SubscribeCancellationTokenSource = new CancellationTokenSource();
            var token = SubscribeCancellationTokenSource.Token;
            Subscribed = true;

            Task.Factory.StartNew(async () =>
            {
                if (!Subscribed)
                    throw new TaskCanceledException();
                while (Subscribed)
                    await GetLastMessagesIfCan(token);
            }, token).FireAndForget();

            Task.Factory.StartNew(async () =>
            {
                if (!Subscribed)
                    throw new TaskCanceledException();
                while (Subscribed)
                {
                    await IsTechnicianTyping(token);
                }
            }, token).FireAndForget();
        }

        /// <summary>
        /// Returns without notifying when there is no chat or it is closed. After a true result,
        /// the request races a 7000 ms delay. Example: the technician was typing and the server
        /// does not answer within 7 seconds, so false is reported. The unfinished request is left
        /// running. After a false result, it waits for the answer with no limit.
        /// </summary>
        private async Task IsTechnicianTyping(CancellationToken token)
        {
            if (token.IsCancellationRequested)
                throw new TaskCanceledException();

            var chatInfo = ChatInfo;
            if (chatInfo == null || chatInfo.Closed) return;

            if (lastTechnicianTypingValue)
            {
                var delayTask = Task.Delay(7000, token);
                var typingTask = chatNetApi.IsTechnicianIsTyping(chatInfo);
                var anyTask = await Task.WhenAny(delayTask, typingTask);
                if (token.IsCancellationRequested)
                    throw new TaskCanceledException();
                if (anyTask == delayTask)
                    lastTechnicianTypingValue = false;

                if (anyTask == typingTask)
                    lastTechnicianTypingValue = typingTask.Result;
            }
            else
            {
                lastTechnicianTypingValue = await chatNetApi.IsTechnicianIsTyping(chatInfo);
            }
            TechnicianTypingSubscription?.Invoke(lastTechnicianTypingValue);
        }

        /// <summary>
        /// Returns nothing while there is no open issue, or the chat is closed or paused. Otherwise
        /// it fetches new messages, updates the stored chat state, saves and pushes the views, and
        /// returns them.
        /// </summary>
        public async Task<ChatMessageView[]> GetLastMessagesIfCan(CancellationToken token)
        {
            if (token.IsCancellationRequested)
                throw new TaskCanceledException();
            
            ChatInfo chatInfo = ChatInfo;
            if (chatInfo?.IssueId is null || chatInfo.Closed || chatInfo.Paused)
                return Array.Empty<ChatMessageView>();
            
            var newMessages = await chatNetApi.GetMessages(chatInfo, token);
                
            if (newMessages is null || !newMessages.Any())
            {
                // Example: the last message came 181 seconds ago, so 181 > 180 and the issue
                // status is checked. LastMessageTime is not changed on this path, so the check
                // repeats on each empty poll until a message arrives.
                if (Math.Abs((chatInfo.LastMessageTime - DateTime.Now).TotalSeconds)>180)
                {
                    var state = await chatNetApi.GetIssueStatus(ChatInfo);
                    if (state == ChatIssueStatus.Offline)
                    {
                        // An offline issue is paused, which stops message polling until the next
                        // send unpauses it. The listener is told using the TechnicianConnected
                        // type.
                        chatInfo.SetPaused(true);
                        ChatInfo = chatInfo;
                        OnTechnicianChanged?.Invoke(chatInfo.TechnicianInfo, ChatMessageType.TechnicianConnected);
                    }
                    else if (state == ChatIssueStatus.Assigned)
                    {
                        var i = await chatNetApi.UpdatePortalId(chatInfo);
                        ChatInfo = i;
                    }
                }
                return Array.Empty<ChatMessageView>();
            }
            
            // Records the newest id and restarts the 180-second idle clock.
            chatInfo.LastReceivedMessageId = newMessages.Last().Id;
            chatInfo.LastMessageTime = DateTime.Now;
            ChatInfo = chatInfo;
            // Runs before conversion, so technician views in this batch carry the name of the
            // technician who just connected.
            SearchTechnicianName(newMessages);

            ChatMessageView[] messages = newMessages.SelectMany(p => ConvertChatMessage(p)).Where(x=>x!= null).ToArray();

            if (!messages.IsEmpty())
            {
                AddMessages(messages);
            }

            return messages;
        }

        /// <summary>
        /// Adds a no-technicians notice when none are available and the chat is still searching or
        /// has expired. Any failure, including a missing ChatInfo, is ignored.
        /// </summary>
        public async Task CheckTechniciansAvailable()
        {
            try
            {
                int numAvaialbleTechnicians = await chatNetApi.GetAvailableTechnicianCount(ChatInfo);

                bool searching = ChatHelpers.IsInTechnicianSearching(ChatInfo);

                bool expired = ChatHelpers.IsExpired(ChatInfo);

                if (numAvaialbleTechnicians == 0 && (searching || expired))
                {
                    AddMessage(new NoTechniciansMessageView());
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens a new chat only when there is no open issue or the chat is closed, and saves the
        /// drive token it returns. It also starts polling if polling is allowed and not already
        /// running.
        /// </summary>
        private async Task RestartChat()
        {
            if (ChatInfo?.IssueId is null || ChatInfo.Closed)
            {
                ChatInfo = await chatNetApi.ConnectToChat(chatUserNameStore.Name, AdditionalParameters);
                driveTokenStore.DriveToken = ChatInfo.DriveToken;
            }
            if (!Subscribed && CanBeSubscribed && Subscription != null)
            {
                DoSubscribe();
            }
        }

        /// <summary>
        /// Runs the action alone on the semaphore, reconnecting first if restartChat is true. On
        /// RestartChatException it clears ChatInfo, reconnects and retries once. Other failures
        /// become NetworkUnavailableException when offline, and anything that is not a WebException
        /// is wrapped in InvalidHttpStatusCodeException before logging. A null handler, or one
        /// returning true, swallows the failure. A handler returning false makes throw; rethrow the
        /// caught exception, not the mapped one.
        /// </summary>
        private async Task LockIt(
            Func<Task> action,
            bool restartChat = true,
            Func<Exception, bool> exceptionHandler = null
            )
        {
            try
            {
                await semaphore.WaitAsync();

                if (restartChat)
                    await RestartChat();
            
                await action();
            }
            
            catch (RestartChatException ex)
            {
                log.Warning("RestartChatException", ex);
                try
                {
                    // A null ChatInfo fails RestartChat's IssueId check, which forces
                    // ConnectToChat.
                    ChatInfo = null;
                    await RestartChat();
                    await action();
                }
                catch (Exception retryEx)
                {
                    Exception handled = retryEx;
                    if (!networkIsAvailable())
                        handled = new NetworkUnavailableException();
                    if (!(handled is WebException))
                        handled = new InvalidHttpStatusCodeException(handled.Message, handled);

                    log.Warning("Chat lock", handled);
                    if (exceptionHandler?.Invoke(handled) != false)
                        return;

                    throw;
                }
            }
            catch (Exception ex)
            {
                
                if (!networkIsAvailable())
                    ex = new NetworkUnavailableException();
                if (!(ex is WebException))
                    ex = new InvalidHttpStatusCodeException(ex.Message, ex);


                log.Warning("Chat lock", ex);
                if (exceptionHandler?.Invoke(ex) != false)
                    return;

                throw;
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Yields zero or one view. The method is lazy, so ConvertMessage and its side effects run
        /// only when the caller enumerates, here inside SelectMany before ToArray.
        /// </summary>
        private IEnumerable<ChatMessageView> ConvertChatMessage(ChatMessageResponse chatMessageResponse, bool markMessageAsRead = false)
        {
            var messageView = ConvertMessage(chatMessageResponse);
            if (messageView is null)
                yield break;

            messageView.MessageIsRead = markMessageAsRead;
            messageView.Date = ExtractMessageTime(messageView, chatMessageResponse);
            // Views that already carry an id, such as edits and rating prompts, keep it. All
            // others take the server id.
            if (messageView.Id == Guid.Empty)
                messageView.Id = chatMessageResponse.Id;
            yield return messageView;
        }

        /// <summary>
        /// Example: a view time 3 seconds from the server CreationTime is kept, because 3 &lt;= 5.
        /// A view time further off, such as an unset default date, is replaced by CreationTime.
        /// </summary>
        private DateTime ExtractMessageTime(ChatMessageView messageView, ChatMessageResponse chatMessageResponse)
        {
            var isCurrentTime = Math.Abs((messageView.Date - chatMessageResponse.CreationTime).TotalSeconds) <= 5;
            return isCurrentTime ? messageView.Date : chatMessageResponse.CreationTime;
        }

        /// <summary>
        /// Enumerable.Reverse with FirstOrDefault finds the latest of the three state-change types
        /// in the batch, or null.
        /// </summary>
        private ChatMessageResponse GetTechnicianStateChangedMessage(ChatMessageResponse[] messages)
        {
            return messages.Reverse().FirstOrDefault(
                m => m.MessageType == ChatMessageType.TechnicianConnected ||
                    m.MessageType == ChatMessageType.ForwardedToTechnician ||
                    m.MessageType == ChatMessageType.TechnicianDisconnected
                );
        }

        /// <summary>
        /// Only the latest state change in the batch is applied, and its content is read as
        /// ChatTechnicianConnected for all three types. A disconnect counts only when the current
        /// technician is connected and the ids match. A connect or forward replaces TechnicianInfo
        /// with a connected entry.
        /// </summary>
        private void SearchTechnicianName(ChatMessageResponse[] messages)
        {
            var lastStateChangedMessage = GetTechnicianStateChangedMessage(messages);
            if (lastStateChangedMessage is null)
                return;
            var connected = JsonConvert.DeserializeObject<ChatTechnicianConnected>(lastStateChangedMessage.Content);
            
            var technicianInfo = TechnicianInfo;
            var type = lastStateChangedMessage.MessageType;
            switch (type)
            {
                case ChatMessageType.TechnicianDisconnected when 
                            technicianInfo?.Connected == true 
                            && connected.Id == technicianInfo.Id:
                    technicianInfo.Connected = false;
                    TechnicianInfo = technicianInfo;
                    OnTechnicianChanged?.Invoke(technicianInfo, ChatMessageType.TechnicianDisconnected);
                    break;
                case ChatMessageType.TechnicianConnected:
                case ChatMessageType.ForwardedToTechnician:
                    TechnicianInfo = new TechnicianInfo()
                    {
                        Id = connected.Id,
                        PhotoLink = connected.PhotoLink,
                        FullName = connected.Name,
                        Connected = true
                    };
                    OnTechnicianChanged?.Invoke(TechnicianInfo, lastStateChangedMessage.MessageType);
                    break;
            }
        }
        

        /// <summary>
        /// Turns one server message into a view, or null for types that show nothing; the callers
        /// drop nulls. Technician views are stamped with the current TechnicianInfo. Some types
        /// also change state: a connect notifies the listener, a disconnect marks the technician
        /// disconnected, and a closed issue queues CloseChatInner.
        /// </summary>
        private ChatMessageView ConvertMessage(ChatMessageResponse chatMessageResponse)
        {
            switch (chatMessageResponse.MessageType)
            {
                case ChatMessageType.UserMessage:

                    return new ChatUserMessageView
                    {
                        Text = chatMessageResponse.Content.TrimSafe(),
                        MessageSendType = MessageSendType.Sent,
                    };
                case ChatMessageType.UserRepliedMessage:
                    var userRepliedMessage = JsonConvert.DeserializeObject<RepliedMessage>(chatMessageResponse.Content);
                    return new ChatUserMessageView
                    {
                        Text = userRepliedMessage.Content.TrimSafe(),
                        MessageSendType = MessageSendType.Sent,
                    };
                case ChatMessageType.TechnicianMessage:
                    return new ChatTechnicianMessageView
                    {
                        Text = chatMessageResponse.Content.TrimSafe(),
                        Name = TechnicianInfo.FullName,
                        TechnicianId = TechnicianInfo.Id,
                        TechnicianPhoto = TechnicianInfo.PhotoLink,
                    };
                case ChatMessageType.TechnicianRepliedMessage:
                    var technicianRepliedMessage = JsonConvert.DeserializeObject<RepliedMessage>(chatMessageResponse.Content);
                    return new ChatTechnicianMessageView
                    {
                        Text = technicianRepliedMessage.Content.TrimSafe(),
                        Name = TechnicianInfo.FullName,
                        TechnicianId = TechnicianInfo.Id,
                        TechnicianPhoto = TechnicianInfo.PhotoLink,
                };
                case ChatMessageType.UserConnected:
                    return null;
                case ChatMessageType.UserDisconnected:
                    return null;
                case ChatMessageType.TechnicianConnected:
                    var technicianInfo = TechnicianInfo;
                    OnTechnicianChanged?.Invoke(technicianInfo, ChatMessageType.TechnicianConnected);
                    return new ChatSystemMessageView
                    {
                        Text = $"В чат вошёл консультант {TechnicianInfo.FullName}"
                    };
                case ChatMessageType.ForwardedToTechnician:
                    return new ChatSystemMessageView
                    {
                        Text = $"Сообщение переведено на консультанта {TechnicianInfo.FullName}"
                    };
                case ChatMessageType.TechnicianDisconnected:
                    var technicianInfo1 = TechnicianInfo;
                    if (technicianInfo1 != null)
                    {
                        technicianInfo1.Connected = false;
                        TechnicianInfo = technicianInfo1;
                        OnTechnicianChanged?.Invoke(technicianInfo1, ChatMessageType.TechnicianDisconnected);
                    }
                    return new ChatSystemMessageView
                    {
                        Text = "Консультант отключился"
                    };
                case ChatMessageType.TechnicianFile:
                    return new ChatTechnicianFileMessageView(JsonConvert.DeserializeObject<ChatFile>(chatMessageResponse.Content))
                    {
                        Name = TechnicianInfo.FullName,
                        TechnicianId = TechnicianInfo.Id,
                        TechnicianPhoto = TechnicianInfo.PhotoLink,
                    };
                case ChatMessageType.IssueClosed:
                    
                    CloseChatInner();

                    // The new Guid gives each closing its own rating entry. Because it is not
                    // empty, ConvertChatMessage keeps it.
                    return new ChatRatingMessageView
                    {
                        Name = TechnicianInfo.FullName,
                        TechnicianId = TechnicianInfo.Id,
                        Id = Guid.NewGuid()
                    };
                case ChatMessageType.UserFile:
                    return new ChatUserFileMessageView(JsonConvert.DeserializeObject<ChatFile>(chatMessageResponse.Content))
                    {
                        MessageSendType = MessageSendType.Sent
                    };
                case ChatMessageType.UserSetName:
                    return null;
                case ChatMessageType.TechnicianEditedMessage:
                    var technicianEditedMessage = JsonConvert.DeserializeObject<TechnicianEditedMessage>(chatMessageResponse.Content);
                    // Uses the id of the edited message, so the view is stored under that id and
                    // not under the id of the edit event.
                    return new ChatTechnicianMessageView
                    {
                        Id = technicianEditedMessage.EditMessageId,
                        Text = technicianEditedMessage.NewContent.TrimSafe(),
                        Name = TechnicianInfo.FullName,
                        TechnicianId = TechnicianInfo.Id,
                        TechnicianPhoto = TechnicianInfo.PhotoLink,
                    };
                case ChatMessageType.ForwardedToTopic:
                    return null;
                // Unknown types are logged with their raw type and content, then dropped.
                default:
                    const string message = "ALARM!!!! Unknow chat message type!";
                    log.Warning(
                        $"{message} [{chatMessageResponse.RealTextMessageType} / {chatMessageResponse.MessageType}] {chatMessageResponse.Content}",
                        new Exception(message));
                    return null;
            }
        }

        /// <summary>
        /// Guards AddMessages only.
        /// </summary>
        private readonly object addMessageLockObject = new object();
    }
}
