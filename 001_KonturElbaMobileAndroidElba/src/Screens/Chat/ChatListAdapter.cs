/*
 * Feeds a RecyclerView with chat messages held in Items, plus one optional trailing loader row
 * that is shown while LoaderData is set. The public mutators Clear, AppendTop, AddOrUpdate, Init
 * and DeleteMessages take one shared semaphore, change Items, and then post the matching Notify
 * calls to the UI thread through the activity. The view type of a row is its message type, which
 * picks the layout and the holder. Before a holder is bound, PutAdditionalData fills in the file
 * loading state, cached image bytes, the rating and the send-error status. Clicks go through two
 * shared listeners that turn a position into an Items entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Java.Lang;
using Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Chat.ChatData;
using Kontur.Elba.Mobile.Core.Helpers;
using ApplicationActivity = Android.App.Activity;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat
{
    public class ChatListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Returned by GetItemViewType only for the loader row, and mapped back to a system message
        /// holder in OnCreateViewHolder. If any ChatMessageViewType cast to int equalled it, rows
        /// of that type would get the loader holder.
        /// </summary>
        private const int LOADER_VIEW_TYPE = 46;

        /// <summary>
        /// Positions 0 to Count-1 are message rows; the loader row, when present, sits at index
        /// Count. AppendTop replaces the list; the other mutators change it in place while holding
        /// addOrUpdateSemaphore.
        /// </summary>
        private List<ChatMessageView> Items = new List<ChatMessageView>();
        /// <summary>
        /// An initial count of 1 makes this a mutex, so only one mutator changes Items at a time.
        /// AddOrUpdate waits asynchronously; the others block the calling thread.
        /// </summary>
        private readonly SemaphoreSlim addOrUpdateSemaphore = new SemaphoreSlim(1);
        private readonly LayoutInflater LayoutInflater;

        private readonly ApplicationActivity context;
        private readonly OnClickListener onClickListener;
        private readonly OnLongClickListener onLongClickListener;
        /// <summary>
        /// When this is null, PutAdditionalData treats every file as Success.
        /// </summary>
        private readonly Func<ChatFileView, ChatFileLoadingState> fileLoadingStateDetector;
        private readonly Action<int> onRatingChanged;
        private readonly ImagesCache imagesCache;
        /// <summary>
        /// Takes a message Id and reports whether it is still in flight; PutAdditionalData marks
        /// sending messages that it rejects as failed.
        /// </summary>
        private readonly Func<Guid, bool> sendingMessageDetector;
        private readonly ChatViewModelFilesLoader filesLoader;

        public Action<ChatMessageView> OnClick { private get; set; }
        public Action<ChatMessageView> OnLongClick { get; set; }

        private ChatLoaderInfo loaderData;
        /// <summary>
        /// The stars last picked in a rating row. Every rating message is given this value at bind
        /// time, and AddOrUpdate resets it to 0 when it replaces the rating messages.
        /// </summary>
        private int lastRating;

        public ChatListAdapter(
            LayoutInflater layoutInflater,
            ApplicationActivity context,
            Func<ChatFileView, ChatFileLoadingState> fileLoadingStateDetector,
            Action<int> onRatingChanged,
            ImagesCache imagesCache,
            Func<Guid, bool> sendingMessageDetector,
            ChatViewModelFilesLoader filesLoader)
        {
            LayoutInflater = layoutInflater;
            this.context = context;
            this.fileLoadingStateDetector = fileLoadingStateDetector;
            this.onRatingChanged = onRatingChanged;
            this.imagesCache = imagesCache;
            this.sendingMessageDetector = sendingMessageDetector;
            this.filesLoader = filesLoader;
            // Both listeners are created once and shared by every holder. A position equal to or
            // past Items.Count, such as the loader index, is ignored.
            onClickListener = new OnClickListener(position =>
            {
                if (OnClick != null && Items.Count > position)
                    OnClick.Invoke(Items[position]);
            });
            onLongClickListener = new OnLongClickListener(position =>
            {
                if (OnLongClick != null && Items.Count > position)
                    OnLongClick.Invoke(Items[position]);
            });
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // The loader row is bound first: a system message is built from LoaderData, bound with
            // Full sticking, and the message path is skipped.
            if (LoaderData != null)
            {
                if (viewHolder is SystemMessageViewHolder loaderViewHolder && position == ItemCount - 1)
                {
                    loaderViewHolder.Bind(new ChatSystemMessageView
                    {
                        Text = LoaderData.Text, WithLoader = LoaderData.WithLoader, TechnicianTyping = LoaderData.TechnicianTyping, TechnicianName = LoaderData.TechnicianName
                    }, position, ChatMessageStickingType.Full);
                    return;
                }
            }

            // At the loader position with a non-loader holder, GetMessage falls back to the last
            // item.
            var viewModel = GetMessage(position);
            if (viewModel == null)
                return;

            // Each bind of an image file message starts a background load that is not awaited, so
            // binding goes on at once.
            if (viewModel is ChatTechnicianFileMessageView technicianFileMessageView && technicianFileMessageView.IsImage)
            {
                filesLoader.LoadFileFromServerOrOpen(technicianFileMessageView, true)
                    .RunInBackground()
                    .FireAndForget();
            }
            
            if (viewModel is ChatUserFileMessageView userFileMessageView && userFileMessageView.IsImage)
            {
                filesLoader.LoadFileFromServerOrOpen(userFileMessageView, true)
                    .RunInBackground()
                    .FireAndForget();
            }

            if (viewHolder is BaseChatMessageViewHolder chatMessageViewHolder)
            {
                // The view model is enriched just before binding, so each rebind reflects the
                // current loading, rating and sending state.
                PutAdditionalData(viewModel);
                var stickingType = ChatMessageStickingTypeCalculator.GetStickingType(position, Items);
                chatMessageViewHolder.Bind(viewModel, position, stickingType);
            }
        }

        private void PutAdditionalData(ChatMessageView message)
        {
            if (message is ChatFileView fileView)
            {
                // If there is no detector, or it returns null, the state falls back to Success.
                fileView.LoadingState = fileLoadingStateDetector?.Invoke(fileView) ?? ChatFileLoadingState.Success;
                var fragmentFullFilePath = ChatHelpers.GetFullFilePath(fileView);
                // Bytes carried by the message are copied into the shared cache under the file's
                // full path once, and only if that path is not cached yet.
                if (!imagesCache.ContainsImageRawBytes(fragmentFullFilePath) && !fileView.Bytes.IsEmpty())
                    imagesCache.PutImageRawBytes(fragmentFullFilePath, fileView.Bytes);
            }

            if (message is ChatRatingMessageView ratingView)
            {
                // Every rating message shows the same lastRating, so the rebind triggered by
                // OnRatingChanged displays the chosen stars.
                ratingView.Rating = lastRating;
            }

            // A message still flagged as sending whose Id the detector no longer reports as in
            // flight is switched to the error state.
            if (ChatHelpers.IsSending(message) && !sendingMessageDetector(message.Id))
                ChatHelpers.SetError(message);
        }

        /// <summary>
        /// Maps an adapter position to a message. With 5 items and a loader, position 5 returns
        /// Items[4]; with an empty list the result is null.
        /// </summary>
        public ChatMessageView GetMessage(int position)
        {
            // last index is for loader view only
            if (position < RealItemCount)
                return Items.GetSafeOrDefault(position);
            return Items.LastOrDefault();
        }

        public override void OnViewRecycled(Java.Lang.Object holderObj)
        {
            base.OnViewRecycled(holderObj);
            // SystemMessageViewHolder is created as a BaseChatMessageViewHolder too, so every
            // holder made here gets OnRecycle.
            if (holderObj is BaseChatMessageViewHolder viewHolder)
                viewHolder.OnRecycle();
        }

        public override int GetItemViewType(int position)
        {
            if (LoaderData != null && position == ItemCount - 1)
                return LOADER_VIEW_TYPE;

            // The enum value is the view type, so OnCreateViewHolder can cast it back to
            // ChatMessageViewType.
            return (int)Items[position].Type;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == LOADER_VIEW_TYPE)
                return new SystemMessageViewHolder(LayoutInflater.Inflate(SystemMessageViewHolder.LayoutId, parent, false));

            var messageType = (ChatMessageViewType)viewType;
            var view = LayoutInflater.Inflate(GetHolderLayoutId(messageType), parent, false);
            var viewHolder = CreateViewHolder(view, messageType);

            // CreateViewHolder returns null for types it does not list, so the null-conditional
            // guards the listener wiring.
            var onClickView = viewHolder?.GetOnClickView();
            if (onClickView != null)
            {
                // On API 21 and above, the parent of the clickable view clips its content to its
                // outline.
                if (onClickView.Parent is Android.Views.View backgroundView && (int)Build.VERSION.SdkInt >= 21)
                    backgroundView.ClipToOutline = true;

                onClickView.SetOnClickListener(onClickListener);
                onClickView.SetOnLongClickListener(onLongClickListener);
            }

            return viewHolder;
        }

        /// <summary>
        /// Must stay in step with CreateViewHolder. Both ApplyRecommendation types share one
        /// layout, and unlisted types yield 0.
        /// </summary>
        private int GetHolderLayoutId(ChatMessageViewType messageType)
        {
            switch (messageType)
            {
                case ChatMessageViewType.UserMessage:
                    return UserMessageViewHolder.LayoutId;
                case ChatMessageViewType.UserFileMessage:
                    return UserFileMessageViewHolder.LayoutId;
                case ChatMessageViewType.ApplyRecommendationExceptExtended:
                case ChatMessageViewType.ApplyRecommendationExtended:
                    return ChatElbikMessageViewHolder.LayoutId;
                case ChatMessageViewType.RateMessage:
                    return RateMessageViewHolder.LayoutId;
                case ChatMessageViewType.TechnicianFileMessage:
                    return TechnicianFileMessageViewHolder.LayoutId;
                case ChatMessageViewType.SystemMessage:
                    return SystemMessageViewHolder.LayoutId;
                case ChatMessageViewType.NoTechniciansMessage:
                    return NoTechniciansViewHolder.LayoutId;
            }

            return 0;
        }

        /// <summary>
        /// Mirrors GetHolderLayoutId. The rating holder receives OnRatingChanged, and the
        /// image-capable holders share imagesCache.
        /// </summary>
        private BaseChatMessageViewHolder CreateViewHolder(View view, ChatMessageViewType messageType)
        {
            switch (messageType)
            {
                case ChatMessageViewType.UserMessage:
                    return new UserMessageViewHolder(view);
                case ChatMessageViewType.UserFileMessage:
                    return new UserFileMessageViewHolder(view, imagesCache);
                case ChatMessageViewType.ApplyRecommendationExceptExtended:
                case ChatMessageViewType.ApplyRecommendationExtended:
                    return new ChatElbikMessageViewHolder(view, imagesCache);
                case ChatMessageViewType.RateMessage:
                    return new RateMessageViewHolder(view, OnRatingChanged);
                case ChatMessageViewType.TechnicianFileMessage:
                    return new TechnicianFileMessageViewHolder(view, imagesCache);
                case ChatMessageViewType.SystemMessage:
                    return new SystemMessageViewHolder(view);
                case ChatMessageViewType.NoTechniciansMessage:
                    return new NoTechniciansViewHolder(view);
            }

            return null;
        }

        /// <summary>
        /// Adds one row while LoaderData is set: 10 messages plus a loader give 11 rows, with the
        /// loader at position 10.
        /// </summary>
        public override int ItemCount => RealItemCount + (LoaderData == null ? 0 : 1);

        public int RealItemCount => Items?.Count ?? 0;

        public Guid? LastItemGuid => Items?.LastOrDefault()?.Id;

        public ChatLoaderInfo LoaderData
        {
            get => loaderData;
            // The value is stored at once, but notifications run on the UI thread and compare the
            // old and new values. Null to set inserts the last row, set to null removes it, set to
            // set changes it, and null to null does nothing.
            set
            {
                var oldLoaderData = loaderData;
                loaderData = value;

                context.RunOnUiThread(() =>
                {
                    // After the removal the loader's former position equals RealItemCount; with 10
                    // messages, the loader was at 10.
                    if (value == null && oldLoaderData != null)
                        NotifyItemRemoved(RealItemCount);

                    if (value != null && oldLoaderData == null)
                        NotifyItemInserted(ItemCount - 1);

                    if (value != null && oldLoaderData != null)
                        NotifyItemChanged(ItemCount - 1);
                });
            }
        }

        /// <summary>
        /// Called by the rating holder. It keeps the stars for later binds, forwards them, and
        /// rebinds that message's row.
        /// </summary>
        private void OnRatingChanged(int starsCount, ChatRatingMessageView message)
        {
            lastRating = starsCount;
            onRatingChanged?.Invoke(starsCount);

            NotifyItemChanged(Items.IndexOf(message));
        }

        /// <summary>
        /// LoaderData is left as it is, so the loader row survives the clear.
        /// </summary>
        public void Clear()
        {
            addOrUpdateSemaphore.Wait();
            try
            {
                Items.Clear();
                context.RunOnUiThread(NotifyDataSetChanged);
            }
            finally
            {
                addOrUpdateSemaphore.Release();
            }
        }

        /// <summary>
        /// Keeps only the rating messages that share the Id of the last one in the batch, so [A,
        /// R1, B, R2] becomes [A, B, R2]. shouldClean tells AddOrUpdate that the ratings already in
        /// Items must go.
        /// </summary>
        private void RemoveDuplicatedRatingMessagesIfNeed(ref ChatMessageView[] messages, out bool shouldClean)
        {
            var lastRatingMessage = messages.LastOrDefault(x => x.Type == ChatMessageViewType.RateMessage);
            if (lastRatingMessage == null)
            {
                shouldClean = false;
                return;
            }

            messages = messages.Where(x => x.Type != ChatMessageViewType.RateMessage || x.Id == lastRatingMessage.Id).ToArray();
            shouldClean = true;
        }

        /// <summary>
        /// Prepends older messages. An empty batch returns before locking. With 3 prepended, rows 0
        /// to 2 are inserted and row 3, the former first row, is refreshed because its neighbours
        /// changed.
        /// </summary>
        public void AppendTop(ChatMessageView[] messages)
        {
            if (messages.Length == 0)
                return;

            addOrUpdateSemaphore.Wait();
            try
            {
                Items = messages.Concat(Items).ToList();
                ChatHelpers.SetLastMessage(Items);
                context.RunOnUiThread(() => { NotifyItemRangeInserted(0, messages.Length); });
                context.RunOnUiThread(() => { NotifyItemChanged(messages.Length); });
            }
            finally
            {
                addOrUpdateSemaphore.Release();
            }
        }

        public async Task AddOrUpdate(ChatMessageView[] messages, RecyclerView recyclerView)
        {
            // Batches are applied one at a time. The empty check sits inside try, so the finally
            // block still releases the semaphore.
            await addOrUpdateSemaphore.WaitAsync();
            try
            {
                if (messages.Length == 0)
                    return;

                RemoveDuplicatedRatingMessagesIfNeed(ref messages, out var shouldClean);

                // A non-empty Id already present means an update; everything else is appended,
                // including every Guid.Empty message. With Items {1,2} and a batch {2,3,Empty},
                // the updates are {2} and the new messages are {3,Empty}.
                var oldMessagesIds = Items.Select(x => x.Id).ToHashSet();
                var updatedMessages = messages.Where(x => x.Id != Guid.Empty).Where(x => oldMessagesIds.Contains(x.Id)).ToArray();
                var updatedMessagesIds = updatedMessages.Select(x => x.Id).ToHashSet();

                var newMessages = messages.Where(x => !updatedMessagesIds.Contains(x.Id)).ToArray();

                if (shouldClean)
                {
                    lastRating = 0; // new rating don't know that last message was rating message, and so lastRating must be zero and we need to clear lastRating
                    // Existing ratings are removed one by one. Each index is looked up again after
                    // the earlier removals, so every posted removal matches the list at that step.
                    var ratings = Items.Where(x => x.Type == ChatMessageViewType.RateMessage).Select(x => x.Id).ToArray();
                    for (int i = 0; i < ratings.Length; i++)
                    {
                        Guid ratingId = ratings[i];
                        var ratingIndex = Items.IndexOf(Items.Single(x => x.Id == ratingId));
                        Items.RemoveAt(ratingIndex);
                        context.RunOnUiThread(() =>
                        {
                            NotifyItemRemoved(ratingIndex);
                        });
                    }
                }

                // The count after the rating removal; the last step uses it to refresh the row
                // that was last before the append.
                var oldCount = Items.Count;

                if (newMessages.Any())
                {
                    // New messages are reported right after the old real messages, ahead of the
                    // loader row when one is shown.
                    var updatePositionStart = RealItemCount;
                    // Both counts are taken before AddRange, and they include the loader row when
                    // it is shown.
                    var preItemCount = ItemCount;
                    Items.AddRange(newMessages);

                    ChatHelpers.SetLastMessage(Items);
                    ChatHelpers.SetShowTopDateInMessage(Items, preItemCount);
                    ChatHelpers.RemoveDuplicateSystemMessage(Items, preItemCount - 1);
                    context.RunOnUiThread(() => { NotifyItemRangeInserted(updatePositionStart, newMessages.Length); });
                }

                foreach (var updatedMessage in updatedMessages)
                {
                    var itemIndex = Items.IndexOf(Items.Single(x => x.Id == updatedMessage.Id));
                    if (itemIndex > -1)
                    {
                        Items[itemIndex] = updatedMessage;
                        ChatHelpers.SetLastMessage(Items);
                        ChatHelpers.SetShowTopDateInMessage(Items, itemIndex);
                        // RecyclerView throws if an item change is notified while it computes
                        // layout, so the loop polls every 100 ms until it is idle and not laying
                        // out.
                        while (recyclerView.IsComputingLayout || recyclerView.ScrollState != RecyclerView.ScrollStateIdle)
                        {
                            await Task.Delay(100);
                        }
                        context.RunOnUiThread(() => { NotifyItemChanged(itemIndex); });
                    }
                }

                while (recyclerView.IsComputingLayout || recyclerView.ScrollState != RecyclerView.ScrollStateIdle)
                {
                    await Task.Delay(100);
                }

                // Refreshes the row that was last before this batch (oldCount 8 gives row 7),
                // since its neighbours may have changed.
                context.RunOnUiThread(() => { NotifyItemChanged(oldCount - 1); });
            }
            finally
            {
                addOrUpdateSemaphore.Release();
            }
        }

        /// <summary>
        /// Adds the messages without any Notify call; an empty array returns before locking.
        /// </summary>
        public void Init(ChatMessageView[] messages)
        {
            if (messages.IsEmpty())
                return;

            addOrUpdateSemaphore.Wait();
            try
            {
                Items.AddRange(messages);
                ChatHelpers.SetLastMessage(Items);
            }
            finally
            {
                addOrUpdateSemaphore.Release();
            }
        }

        /// <summary>
        /// Removes the messages by Id one at a time. Single throws unless the Id is present exactly
        /// once, and finally still releases the lock. With 5 items, deleting index 1 leaves 4
        /// items, removes row 1 and refreshes rows 1 to 3.
        /// </summary>
        public void DeleteMessages(Guid[] ids)
        {
            addOrUpdateSemaphore.Wait();
            try
            {
                foreach (var id in ids)
                {
                    var index = Items.IndexOf(Items.Single(x => x.Id == id));
                    Items.RemoveAt(index);

                    var lastIndex = Items.Count - 1;
                    // The removal is reported, then every item from index to lastIndex is refreshed.
                    context.RunOnUiThread(() => { NotifyItemRemoved(index); NotifyItemRangeChanged(index, lastIndex - index + 1); });
                }
            }
            finally
            {
                addOrUpdateSemaphore.Release();
            }
        }
    }
}
