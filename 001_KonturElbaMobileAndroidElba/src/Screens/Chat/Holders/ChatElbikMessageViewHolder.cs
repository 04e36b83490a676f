/*
 * Shows a technician or system text message. The text goes through ConfigureUrls so links become
 * clickable, and the bubble background follows the sticking type. A technician's photo replaces
 * the default avatar when one is given. It accepts the two types listed in SupportedTypes.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
    using System;
    using Android.Views;
    using Android.Widget;
    using Core.Chat.ChatData;
    using Core.Helpers;
    using Infrastructure;
    using UI;

    public class ChatElbikMessageViewHolder : BaseTechnicianChatMessageViewHolder
    {
        public ChatElbikMessageViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ChatElbikMessageViewHolder(View itemView, ImagesCache imagesCache) : base(itemView)
        {
            this.imagesCache = imagesCache;
            messageView = itemView.FindViewById<TextView>(Resource.Id.message_view);
            avatar = itemView.FindViewById<ImageView>(Resource.Id.avatar);
        }

        public static int LayoutId => Resource.Layout.chat_message_elbik;

        protected override void BindStickingType(ChatMessageStickingType stickingType)
        {
            // Uses the technician drawables from the base class; an unknown sticking type gives
            // resource 0.
            messageView.SetBackgroundResource(StickingTypeToDrawableIdForTechnician(stickingType));
        }

        protected override void BindMessageForChild(ChatMessageView messageView)
        {
            ConfigureUrls(GetMessageText(messageView), this.messageView);
            // Runs after the base Bind has set the default icon, so rows without a photo keep that
            // icon.
            if (messageView is ChatTechnicianMessageView technicianMessageView)
            {
                BindAvatar(technicianMessageView);
            }
        }

        private void BindAvatar(ChatTechnicianMessageView message)
        {
            // An empty photo value skips loading and leaves the icon set by the base Bind.
            if (message.TechnicianPhoto.IsFilled())
            {
                imagesCache.LoadSmallRoundImageInto(message.TechnicianPhoto, avatar);
            }
        }

        private string GetMessageText(ChatMessageView message)
        {
            // The text comes from whichever of the two message classes this is; any other class
            // shows empty text.
            switch (message)
            {
                case ChatElbikMessageView messageView:
                    return messageView.Text;
                case ChatTechnicianMessageView textView:
                    return textView.Text;
                default:
                    return string.Empty;
            }
        }

        protected override void UnbindMessage()
        {
            // Only the text is cleared here; the base Unbind resets the name and the avatar.
            messageView.Text = string.Empty;
        }

        public override View GetOnClickView() => messageView;

        protected override ChatMessageViewType[] SupportedTypes => new[]
        {
            ChatMessageViewType.SystemTechnicianComingMessage,
            ChatMessageViewType.TechnicianMessage
        };

        private readonly ImagesCache imagesCache;
        private readonly TextView messageView;
        private readonly ImageView avatar;
    }
}
