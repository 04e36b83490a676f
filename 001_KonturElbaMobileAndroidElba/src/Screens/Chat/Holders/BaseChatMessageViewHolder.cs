/*
 * Binds a chat message model onto a recycled list row and keeps the shared row parts in step with
 * how the message sticks to its neighbours. Those shared parts are the optional top date, the
 * bottom status or error text, and the spacer views above and below the bubble. Subclasses declare
 * which message types they accept, supply the clickable view, and add their own content through
 * the virtual Bind and Unbind hooks. Public Bind runs a fixed order: type check, click tag, date,
 * sticking type, bottom text, then the subclass hook. OnRecycle clears the bottom text and then
 * calls Unbind.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
    using System;
    using System.Linq;
    using Android.Text.Method;
    using Android.Views;
    using Android.Widget;
    using Core.Chat;
    using Core.Chat.ChatData;
    using Infrastructure;
    using Infrastructure.Binding;
    
    public abstract class BaseChatMessageViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
    {
        protected BaseChatMessageViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Any of these lookups returns null when the inflated layout lacks that id, which is why
        /// every helper below checks its view before use.
        /// </summary>
        protected BaseChatMessageViewHolder(View itemView) : base(itemView)
        {
            topMargin = itemView.FindViewById<View>(Resource.Id.top_margin);
            bottomMargin = itemView.FindViewById<View>(Resource.Id.bottom_margin);
            underMessageText = itemView.FindViewById<TextView>(Resource.Id.under_message_text);
            errorMessage = itemView.FindViewById<TextView>(Resource.Id.error_tv);
            dateTextView = itemView.FindViewById<TextView>(Resource.Id.date_textview);
        }

        /// <summary>
        /// These are the message types this holder can display; Bind rejects every other type.
        /// </summary>
        protected abstract ChatMessageViewType[] SupportedTypes { get; }


        public void Bind(ChatMessageView message, int position, ChatMessageStickingType stickingType)
        {
            // This is true when the type is absent from SupportedTypes, for example a file message
            // given to a holder that lists only text types. Binding then stops with an exception
            // before any view is touched.
            var supported = SupportedTypes.All(x => x != message.Type);
            if (supported)
            {
                throw new OperationCanceledException($"You should not use {message.Type} with this holder type");
            }
            
            var onClickView = GetOnClickView();
            // Stores the adapter position on the clickable view so a click can be mapped back to
            // its item. It is rewritten on every bind because a recycled row may now sit at a
            // different position.
            onClickView.Tag = position;
            BindTopDate(message);
            // Runs before the subclass Bind hook so that CurrentStickingType already matches this
            // message when subclasses read it.
            SetStickingType(stickingType);
            BindBottomText(message);
            Bind(message);
        }

        private void BindTopDate(ChatMessageView message)
        {
            if (dateTextView == null)
            {
                return;
            }
            
            // The date header is shown only when the message flag asks for it; otherwise it is
            // Gone, so a recycled row never keeps an earlier date.
            if (message.ShowTopDateInMessage)
            {
                dateTextView.Text = ChatHelpers.FormatDate(message.Date);
                dateTextView.Visibility = ViewStates.Visible;
            }
            else
            {
                dateTextView.Visibility = ViewStates.Gone;
            }
        }

        private void BindBottomText(ChatMessageView message)
        {
            if (underMessageText == null || errorMessage == null)
            {
                return;
            }
            
            // One helper decides both visibility flags and the text, so the under-message line and
            // the error line are always set together from the same result.
            var bindResult = ChatHelpers.BindBottomText(message);
            underMessageText.Visibility = bindResult.ShowUnderMessage.ToVisible();
            errorMessage.Visibility = bindResult.ShowError.ToVisible();
            underMessageText.Text = bindResult.UnderMessageText;
        }

        protected virtual void Bind(ChatMessageView message)
        {
        }

        public void OnRecycle()
        {
            if (underMessageText != null)
            {
                // Cleared here as well so a recycled row shows no stale status before it is bound
                // again; the other shared views are reset by their next Bind.
                underMessageText.Text = string.Empty;
                underMessageText.Visibility = ViewStates.Gone;
            }
            Unbind();
        }

        public virtual void Unbind()
        {
        }

        public abstract View GetOnClickView();

        /// <summary>
        /// Wraps the optional spacer: it reads false and ignores writes when the layout has no top
        /// margin view.
        /// </summary>
        private bool TopMarginVisibility
        {
            get => topMargin?.Visibility == ViewStates.Visible;
            set
            {
                if (topMargin != null)
                {
                    topMargin.Visibility = value.ToVisible();
                }
            }
        }

        private bool BottomMarginVisibility
        {
            get => bottomMargin?.Visibility == ViewStates.Visible;
            set
            {
                if (bottomMargin != null)
                {
                    bottomMargin.Visibility = value.ToVisible();
                }
            }
        }

        protected ChatMessageStickingType CurrentStickingType { get; private set; }

        /// <summary>
        /// Each case hides the spacer on the side where the bubble joins a neighbour. NotStrick
        /// keeps both spacers, BottomStrick hides the bottom one, TopStrick hides the top one and
        /// TopBottomStrick hides both. Any value outside these four throws.
        /// </summary>
        protected virtual void SetStickingType(ChatMessageStickingType stickingType)
        {
            CurrentStickingType = stickingType;
            switch (stickingType)
            {
                case ChatMessageStickingType.NotStrick:
                    TopMarginVisibility = true;
                    BottomMarginVisibility = true;
                    break;
                case ChatMessageStickingType.BottomStrick:
                    TopMarginVisibility = true;
                    BottomMarginVisibility = false;
                    break;
                case ChatMessageStickingType.TopStrick:
                    TopMarginVisibility = false;
                    BottomMarginVisibility = true;
                    break;
                case ChatMessageStickingType.TopBottomStrick:
                    TopMarginVisibility = false;
                    BottomMarginVisibility = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(stickingType), stickingType, null);
            }
        }

        /// <summary>
        /// Picks the user bubble background for the same four sticking cases. An unknown value
        /// yields 0, which as a background resource id leaves the view without a background.
        /// </summary>
        protected int StickingTypeToDrawableIdForUser(ChatMessageStickingType stickingType)
        {
            switch (stickingType)
            {
                case ChatMessageStickingType.NotStrick:
                    return Resource.Drawable.chat_user_start_end;
                case ChatMessageStickingType.BottomStrick:
                    return Resource.Drawable.chat_user_end;
                case ChatMessageStickingType.TopStrick:
                    return Resource.Drawable.chat_user_start;
                case ChatMessageStickingType.TopBottomStrick:
                    return Resource.Drawable.chat_user_middle;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Uses the same mapping as the user variant, but with the technician bubble drawables.
        /// </summary>
        protected int StickingTypeToDrawableIdForTechnician(ChatMessageStickingType stickingType)
        {
            switch (stickingType)
            {
                case ChatMessageStickingType.NotStrick:
                    return Resource.Drawable.chat_technucian_start_end;
                case ChatMessageStickingType.BottomStrick:
                    return Resource.Drawable.chat_technucian_end;
                case ChatMessageStickingType.TopStrick:
                    return Resource.Drawable.chat_technucian_start;
                case ChatMessageStickingType.TopBottomStrick:
                    return Resource.Drawable.chat_technucian_middle;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Text without links is set as plain text. Otherwise each link is wrapped into an anchor
        /// and the result is parsed from HTML. LinkMovementMethod is then installed so taps on the
        /// link spans are handled.
        /// </summary>
        protected void ConfigureUrls(string messageText, TextView textView)
        {
            var urls = AndroidStringHelpers.GetUrls(messageText);
            if (urls.Length == 0)
            {
                textView.Text = messageText;
                return;
            }

            textView.MovementMethod = LinkMovementMethod.Instance;
            textView.TextFormatted = ToHtml(messageText, urls).FromHtml();
        }

        /// <summary>
        /// Uses a plain string replace of every occurrence of each url. For the text "see a.com"
        /// with urls ["a.com"], the result is "see " followed by an anchor whose target and label
        /// are both a.com.
        /// </summary>
        private string ToHtml(string messageText, string[] urls)
        {
            foreach (var url in urls)
            {
                messageText = messageText.Replace(url, $"<a href='{url}'>{url}</a>");
            }

            return messageText;
        }

        private readonly View topMargin;
        private readonly View bottomMargin;
        private readonly TextView underMessageText;
        private readonly TextView errorMessage;
        private readonly TextView dateTextView;
    }
}
