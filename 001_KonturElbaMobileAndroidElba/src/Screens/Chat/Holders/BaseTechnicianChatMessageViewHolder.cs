/*
 * Adds a technician-side header to chat rows: a name label and an avatar icon filled per message
 * type. The header is visible only on the bubble that starts a run. Bind fills the header and then
 * hands the message to the subclass through BindMessageForChild. SetStickingType does the base
 * spacer work, updates the header, then calls BindStickingType for the bubble background. Unbind
 * clears the header and calls UnbindMessage.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
    using System;
    using Android.Views;
    using Android.Widget;
    using Core.Chat.ChatData;
    using Infrastructure;
    using Infrastructure.Binding;

    public abstract class BaseTechnicianChatMessageViewHolder : BaseChatMessageViewHolder
    {
        public BaseTechnicianChatMessageViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public BaseTechnicianChatMessageViewHolder(View itemView) : base(itemView)
        {
            avatar = itemView.FindViewById<ImageView>(Resource.Id.avatar);
            name = itemView.FindViewById<TextView>(Resource.Id.name);
        }

        protected override void Bind(ChatMessageView messageView)
        {
            switch (messageView.Type)
            {
                // System messages get the fixed name literal and the default icon. Any Type
                // outside the five listed cases throws.
                case ChatMessageViewType.SystemTechnicianComingMessage:
                case ChatMessageViewType.SystemTechnicianBusyMessage:
                case ChatMessageViewType.NoTechnicianAvailableMessage:
                    name.Text = "Эльба";
                    avatar.SetImageResource(Resource.Drawable.ic_chat_elba);
                    break;
                case ChatMessageViewType.TechnicianMessage:
                case ChatMessageViewType.TechnicianFile:
                    // The name comes from whichever of the two technician view classes the message
                    // is; any other class yields an empty name.
                    name.Text = GetTechnicianName(messageView);
                    avatar.SetImageResource(Resource.Drawable.ic_chat_elba);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            BindMessageForChild(messageView);
        }

        private string GetTechnicianName(ChatMessageView messageView)
        {
            switch (messageView)
            {
                case ChatTechnicianMessageView technicianMessage:
                    return technicianMessage.Name;
                case ChatTechnicianFileMessageView technicianFileMessage:
                    return technicianFileMessage.Name;
                default:
                    return string.Empty;
            }
        }

        protected override void SetStickingType(ChatMessageStickingType stickingType)
        {
            base.SetStickingType(stickingType);
            // The header is shown only when no bubble is stuck above this one, that is for
            // NotStrick or TopStrick. The avatar becomes Invisible, so it still takes its space
            // and stuck bubbles stay lined up.
            var noStickOrTopStrick = stickingType == ChatMessageStickingType.NotStrick || stickingType == ChatMessageStickingType.TopStrick;
            avatar.Visibility = noStickOrTopStrick ? ViewStates.Visible : ViewStates.Invisible;
            name.Visibility = noStickOrTopStrick.ToVisible();
            BindStickingType(stickingType);
        }

        public override void Unbind()
        {
            name.Text = string.Empty;
            avatar.SetImageResource(0);
            // Subclasses clear their own content here.
            UnbindMessage();
        }

        protected abstract void BindStickingType(ChatMessageStickingType stickingType);
        protected abstract void BindMessageForChild(ChatMessageView messageView);
        protected abstract void UnbindMessage();

        private readonly ImageView avatar;
        private readonly TextView name;
    }
}
