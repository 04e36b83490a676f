/*
 * Shows the chat screen: a message list stacked from the bottom, a typing field with send and
 * attach buttons, a strip of attached files, and a scroll-down button with an unread counter. Bind
 * links view properties and user actions to ChatViewModel and subscribes to its message events,
 * which feed ChatListAdapter. Older messages come through PaginateTop into
 * AppendMessagesOrInitAdapter, which sets the adapter only on the first page. Every scroll runs
 * InvalidateScrollDownButton, which either asks for an older page at the top or updates read marks
 * and the scroll button. OnResume subscribes the model and loads a first page or newer messages;
 * OnPause unsubscribes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Chat;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.AndroidElba.UI.TouchImageView;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Chat.ChatData;
using Kontur.Elba.Mobile.Core.Chat.ChatData.Net;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using SimpleContainer.Infection;
using System;
using System.Runtime.CompilerServices;
using Action = System.Action;
using Object = Java.Lang.Object;
using Plugin.ImageEdit;
using Android.Support.Transitions;
using Android.Gms.Common;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ChatActivity: BaseElbaActivity<ChatViewModel>, ViewTreeObserver.IOnScrollChangedListener
    {
        /// <summary>
        /// Serializes the body of InvalidateScrollDownButton, which is queued from scroll events
        /// and from both message-adding events.
        /// </summary>
        private readonly object InvalidateScrollDownButtonLock = new object();
        [Inject] private readonly ImagesCache imagesCache;
        [Inject] private readonly ChatViewModelFilesLoader filesLoader;
        [Inject] private readonly IClipboard clipboard;

        private RecyclerView recyclerView;
        private EditText typingText;
        private ImageView sendButton;
        private FrameLayout sendFileButton;
        private RecyclerView attachedFiles;
        private TextView newMessagesCounter;
        private View scrollButtonsBlock;
        private ProgressBar paginateProgress;

        private ChatListAdapter Adapter;
        private ChatAttachedFilesAdapter attachedFilesAdapter;
        private BaseLinearLayoutManager layoutManager;

        /// <summary>
        /// Filled by Bind with binder-wrapped handlers and called with ?., so a call before Bind,
        /// or with nothing bound, does nothing.
        /// </summary>
        private Action onChangeName;
        private Action<int> onDeleteAttachedFile;
        private Action onPerformPaginate;
        private Action onLoadNewMessages;

        protected override bool BoldFontOnMenu
        {
            get
            {
                return false;
            }
        }

        protected override int GetLayoutId()
        {
            return Resource.Layout.chat;
        }

        /// <summary>
        /// True when the newest loaded message lies below the visible range. False when nothing is
        /// visible, or when the first and last loaded messages are both on screen and the whole
        /// list fits. Example: 30 loaded and positions 10 to 20 visible, so the message at 29 has a
        /// different id from the one at 20, giving true.
        /// </summary>
        private bool CanScrollDown
        {
            get
            {
                var backend = GetLastVisibleMessage();
                var frontend = GetFirstVisibleMessage();

                if (backend == null || frontend == null)
                {
                    return false;
                }

                var backendList = Adapter.GetMessage(Adapter.RealItemCount - 1);
                var frontendList = Adapter.GetMessage(0);

                if (backendList != null && frontendList != null && backendList.Id == backend.Id && frontendList.Id == frontend.Id)
                {
                    return false;
                }

                return backendList != null && backendList.Id != backend.Id;
            }
        }

        /// <summary>
        /// CanScrollVertically(-1) turns false once the list is at its top, which
        /// InvalidateScrollDownButton takes as the cue to request an older page. It is also false
        /// before the view is found.
        /// </summary>
        private bool CanScrollUp
        {
            get
            {
                return recyclerView?.CanScrollVertically(-1) ?? false;
            }
        }

        protected override void OnActivityCreate()
        {
            recyclerView = FindViewById<RecyclerView>(Resource.Id.messages_list);
            // With no item animator, adds, updates and deletes in the adapter appear without
            // animation.
            recyclerView.SetItemAnimator(null);

            typingText = FindViewById<EditText>(Resource.Id.typingText);
            sendButton = FindViewById<ImageView>(Resource.Id.sendButton);
            sendFileButton = FindViewById<FrameLayout>(Resource.Id.sendFileButton);

            attachedFiles = FindViewById<RecyclerView>(Resource.Id.attached_files);

            newMessagesCounter = FindViewById<TextView>(Resource.Id.new_messages_counter);
            scrollButtonsBlock = FindViewById<View>(Resource.Id.scroll_buttons_block);

            paginateProgress = FindViewById<ProgressBar>(Resource.Id.paginate_progress);

            // The adapter calls back through these delegates for a file's loading state, whether a
            // message is still sending, and to pass on a rating.
            Adapter = new ChatListAdapter(
                LayoutInflater,
                this,
                DetectFileLoadingState,
                SetRating,
                imagesCache,
                IsMessageSending,
                filesLoader
            );

            // Goes through the field so the adapter can exist before Bind has attached a delete
            // handler.
            attachedFilesAdapter = new ChatAttachedFilesAdapter(i => onDeleteAttachedFile?.Invoke(i));

            // StackFromEnd keeps a short list pinned to the bottom, next to the typing field.
            layoutManager = new BaseLinearLayoutManager(this, false) { StackFromEnd = true };
            recyclerView.SetLayoutManager(layoutManager);
            attachedFiles.SetLayoutManager(new BaseLinearLayoutManager(this, true));
            attachedFiles.SetAdapter(attachedFilesAdapter);
        }

        private bool IsMessageSending(Guid id)
        {
            return Model?.IsMessageSending(id) ?? false;
        }

        /// <summary>
        /// The star count is cast straight to ChatTechnicianRating, so the adapter's numbers must
        /// match the enum's values.
        /// </summary>
        private void SetRating(int stars)
        {
            Model.SetRating((ChatTechnicianRating) stars);
        }

        private ChatFileLoadingState DetectFileLoadingState(ChatFileView message)
        {
            return Model.GetFileLoadingState(message);
        }

        public override void Bind(ModelBinder binder)
        {
            // A tap on a message first drops focus and hides the keyboard, then lets the model
            // handle the click.
            binder.BindAction<ChatMessageView>(action => Adapter.OnClick = action, data =>
            {
                CurrentFocus?.ClearFocus();
                UIHelpersAndroid.HideKeyboard();

                return Model.ClickOnMessage(data);
            });

            binder.BindAction<ChatMessageView>(action => Adapter.OnLongClick = action, message =>
            {
                return Model.CopyMessageToClipboard(message);
            });

            binder.Bind(() => Adapter.LoaderData, () => Model.LoaderData);
            binder.Bind(() => Title, () => Model.Title);
            binder.Bind(() => paginateProgress.Visibility, () => Model.PaginateInProgress.ToVisible());

            binder.Bind(() => typingText.Text, () => Model.Message);
            binder.Bind(() => SendButtonEnabled, () => Model.EnableSendButton);

            binder.Bind(() => attachedFiles.Visibility, () => Model.ShowAttachedFilesSendBlock.ToVisible());
            binder.Bind(() => attachedFilesAdapter.Items, () => Model.AttachedFiles);

            // Scrolls to the bottom right after sending so the new message is in view, and still
            // returns the model's result.
            binder.BindAction(sendButton.OnClick(), () =>
            {
                var result = Model.SendMessage();
                ScrollDown();
                return result;
            });
            binder.BindAction(sendFileButton.OnClick(), () => Model.SendFile());
            binder.BindAction(a => onChangeName += a, () => Model.ChangeName());
            binder.BindAction<int>(a => onDeleteAttachedFile += a, i => Model.RemoveAttachedFile(i));

            binder.BindAction(
                a => onPerformPaginate += a,
                () => Model.PaginateTop(AppendMessagesOrInitAdapter)
            );
            // Asks only for messages after the newest loaded one; with no loaded message there is
            // nothing to anchor on, so no action is taken.
            binder.BindAction(a => onLoadNewMessages += a, async () =>
            {
                var id = Adapter.LastItemGuid;

                if (id.HasValue)
                {
                    return await Model.LoadNewMessages(id.Value);
                }
                else
                {
                    return new NoActionResult();
                }
            });

            Model.OnCallScatter += binder.ScatterOnUiThread;
            // CanScrollDown is read before the adapter grows, so it reflects where the user was.
            // If they were at the bottom, the list follows the new messages; otherwise it stays
            // put and only the button and counter update.
            Model.NewMessages += messages =>
            {
                var shouldScrollDownBefore = CanScrollDown;
                Adapter.AddOrUpdate(messages, recyclerView);

                InvalidateScrollDownButton(false, shouldScrollDownBefore);

                if (!shouldScrollDownBefore)
                {
                    ScrollDown();
                }
            };
            // Adds messages without moving the list; handlePaginate is true, so being at the top
            // can still trigger an older page.
            Model.AddMessagesWithoutScroll += messages =>
            {
                var shouldScrollDownBefore = CanScrollDown;
                Adapter.AddOrUpdate(messages, recyclerView);

                InvalidateScrollDownButton(true, shouldScrollDownBefore);
            };
            Model.DeletedMessages += ids =>
            {
                Adapter.DeleteMessages(ids);
            };

            binder.BindAction(scrollButtonsBlock.OnClick(), () =>
            {
                ScrollDown();
                return new NoActionResult();
            });

            // ScrollChange exists from API level M; older versions get scroll callbacks through
            // the view tree observer, which this class receives in OnScrollChanged.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                recyclerView.ScrollChange += (sender, args) =>
                {
                    InvalidateScrollDownButton(true, CanScrollDown);
                };
            }
            else
            {
                recyclerView.ViewTreeObserver.AddOnScrollChangedListener(this);
            }

            // A single tap anywhere on the list clears focus and hides the keyboard; the touch
            // listener returns the detector's result for each event.
            var mTapDetector = new GestureDetector(this, new OnClickGesture(() =>
            {
                CurrentFocus?.ClearFocus();
                UIHelpersAndroid.HideKeyboard();
            }));

            recyclerView.SetOnTouchListener(new TouchListener((view, eventData) =>
            {
                return mTapDetector.OnTouchEvent(eventData);
            }));
        }

        /// <summary>
        /// Callback handed to PaginateTop. The first page initializes the adapter, attaches it on
        /// the UI thread and then resends earlier failed messages in the background without
        /// awaiting them; later pages are prepended.
        /// </summary>
        private void AppendMessagesOrInitAdapter(ChatMessageView[] messages)
        {
            if (recyclerView.GetAdapter() == null)
            {
                Adapter.Init(messages);
                RunOnUiThread(() =>
                {
                    recyclerView.SetAdapter(Adapter);
                });

                Model?.ResendAllErrorMessages().RunInBackground().FireAndForget();
            }
            else
            {
                Adapter.AppendTop(messages);
            }
        }

        private ChatMessageView GetFirstVisibleMessage()
        {
            var index = layoutManager?.FindFirstVisibleItemPosition() ?? -1;
            return Adapter.GetMessage(index);
        }

        private ChatMessageView GetLastVisibleMessage()
        {
            var index = layoutManager?.FindLastVisibleItemPosition() ?? -1;
            return Adapter.GetMessage(index);
        }

        /// <summary>
        /// Runs on the UI thread. With handlePaginate and the list at its top, it only requests an
        /// older page. Otherwise, when the list was at the bottom before a NewMessages update, it
        /// passes null to MarkAsReadMessage; in all other cases it passes the last visible
        /// message's id. The scroll button shows only in that second case while newer messages are
        /// below.
        /// </summary>
        private void InvalidateScrollDownButton(bool handlePaginate, bool canScrollDownBefore)
        {
            RunOnUiThread(() =>
            {
                lock (InvalidateScrollDownButtonLock)
                {
                    if (handlePaginate && !CanScrollUp)
                    {
                        onPerformPaginate?.Invoke();

                        return;
                    }

                    // Taken now, after the adapter change, unlike canScrollDownBefore, which the
                    // caller read before it.
                    var shouldScrollDownBefore = CanScrollDown;

                    var message = GetLastVisibleMessage();

                    // With nothing visible, neither read marks nor the button and counter are
                    // touched.
                    if (message == null)
                    {
                        return;
                    }

                    var markAsRead = !handlePaginate && !canScrollDownBefore;

                    if (markAsRead)
                    {
                        Model.MarkAsReadMessage(null);
                    }
                    else
                    {
                        Model.MarkAsReadMessage(message.Id);
                    }

                    if (scrollButtonsBlock != null)
                    {
                        scrollButtonsBlock.Visibility = (!markAsRead && shouldScrollDownBefore).ToVisible();
                    }

                    if (newMessagesCounter != null)
                    {
                        newMessagesCounter.Visibility = (Model.ShowUnreadMessagesCounter).ToVisible();
                        newMessagesCounter.Text = Model.UnreadMessagesCounterText;
                    }
                }
            });
        }

        private bool SendButtonEnabled
        {
            get
            {
                return sendButton.Enabled;
            }
            set
            {
                sendButton.Enabled = value;
                // The enabled state also drives tint and opacity: blue at full alpha when enabled,
                // gray at half alpha when not.
                ImageViewCompat.SetImageTintList(sendButton, ContextCompat.GetColorStateList(this, value ? Resource.Color.light_blue_simple_colored : Resource.Color.gray_400));
                sendButton.Alpha = value ? 1 : 0.5f;
            }
        }

        /// <summary>
        /// Leaving the screen stops model updates and schedules the background chat work
        /// immediately.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            Model?.Unsubscribe();
            ChatBackgroundScheduler.Schedule(this, ChatBackgroundScheduler.Delay.Immediate);
        }

        /// <summary>
        /// Returning resubscribes, reschedules with Delay.None and cancels the chat notification.
        /// An empty adapter means no first page yet, so it paginates; otherwise it only fetches
        /// messages newer than the last loaded one.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            Model?.Subscribe();
            ChatBackgroundScheduler.Schedule(this, ChatBackgroundScheduler.Delay.None);
            ChatBackgroundIntentsHandler.CancelNotification(this);

            if (Adapter.RealItemCount == 0)
            {
                onPerformPaginate?.Invoke();
            }
            else
            {
                onLoadNewMessages?.Invoke();
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.chat_menu, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Jumps when far from the end and animates when close. Example: 100 messages with position
        /// 50 last visible gives lastIndex 49 and a gap of 51, over 20, so it jumps without
        /// animation.
        /// </summary>
        private void ScrollDown()
        {
            RunOnUiThread(() =>
            {
                var lastIndex = (layoutManager?.FindLastVisibleItemPosition() ?? -1) - 1;
                if (Adapter.RealItemCount - lastIndex > 20)
                {
                    recyclerView.ScrollToPosition(Adapter.ItemCount - 1);
                }
                else
                {
                    recyclerView.SmoothScrollToPosition(Adapter.ItemCount - 1);
                }

                // The button is hidden here only if CanScrollDown is already false; otherwise
                // later scroll events update it.
                if (!CanScrollDown)
                {
                    scrollButtonsBlock.Visibility = ViewStates.Gone;
                }
            });
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_name:
                {
                    onChangeName?.Invoke();

                    return true;

                }
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Scroll callback for versions below M, registered in Bind; it does the same as the
        /// ScrollChange handler.
        /// </summary>
        public void OnScrollChanged()
        {
            InvalidateScrollDownButton(true, CanScrollDown);
        }
    }
}
