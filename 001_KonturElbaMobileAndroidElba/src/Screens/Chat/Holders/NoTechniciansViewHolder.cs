/*
 * Shows a fixed notice in the technician bubble style with the shared header. The text is set once
 * in the constructor, and the child bind and unbind hooks do nothing, so the notice survives
 * recycling unchanged. Only the header and the bubble background change on each bind.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
    using System;
    using Android.Views;
    using Android.Widget;
    using Core.Chat.ChatData;
    using Infrastructure.Binding;

    public class NoTechniciansViewHolder : BaseTechnicianChatMessageViewHolder
    {
        /// <summary>
        /// Reuses the same layout resource as the technician text holder, so it depends on the same
        /// view ids.
        /// </summary>
        public static int LayoutId => Resource.Layout.chat_message_elbik;

        public NoTechniciansViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public NoTechniciansViewHolder(View itemView) : base(itemView)
        {
            messageView = itemView.FindViewById<TextView>(Resource.Id.message_view);
            Init();
        }

        private void Init()
        {
            const string messageText = "В чате нет свободных консультантов. Пожалуйста, подождите 10 минут или <u>напишите нам на почту.</u>";
            // Parsed from HTML so the underline markup in the literal shows as underlined text.
            messageView.TextFormatted = messageText.FromHtml();
        }

        public override View GetOnClickView() => messageView;

        protected override ChatMessageViewType[] SupportedTypes => new []{ChatMessageViewType.NoTechnicianAvailableMessage};

        protected override void BindStickingType(ChatMessageStickingType stickingType)
        {
            messageView.SetBackgroundResource(StickingTypeToDrawableIdForTechnician(stickingType));
        }

        protected override void BindMessageForChild(ChatMessageView messageView)
        {
        }

        protected override void UnbindMessage()
        {
        }

        private readonly TextView messageView;
    }
}
