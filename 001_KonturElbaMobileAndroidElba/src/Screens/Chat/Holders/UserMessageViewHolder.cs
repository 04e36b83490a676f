/*
 * Shows a plain text message sent by the user. Bind passes the text and the text view to the base
 * ConfigureUrls. SetStickingType uses the text view itself as the bubble and swaps its background
 * by group position.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Kontur.Elba.Mobile.Core.Chat.ChatData;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
	public class UserMessageViewHolder : BaseChatMessageViewHolder
	{
		private readonly Android.Widget.TextView messageView;

		public UserMessageViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public UserMessageViewHolder(View itemView)
			: base(itemView)
		{
			messageView = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.messageTextView);
		}

		public static int LayoutId => Resource.Layout.chat_item_user_message;

		public override View GetOnClickView()
		{
			return messageView;
		}

		protected override void Bind(ChatMessageView message)
		{
			if (message is ChatUserMessageView msg)
			{
				// Rows whose message is not a user text message are left untouched.
				ConfigureUrls(msg.Text, messageView);
			}
		}

		public override void Unbind()
		{
			// Clears the text so a recycled row shows nothing stale before its next Bind.
			messageView.Text = string.Empty;
		}

		protected override ChatMessageViewType[] SupportedTypes
			=> new[] { ChatMessageViewType.UserTextMessage };

		protected override void SetStickingType(ChatMessageStickingType stickingType)
		{
			base.SetStickingType(stickingType);
			// The background goes on the text view itself, with no separate wrapper, so the text
			// view acts as the bubble.
			messageView.SetBackgroundResource(StickingTypeToDrawableIdForUser(stickingType));
		}
	}
}
