/*
 * Shows a file message sent by the user. The base class fills in the file content, and this class
 * only gives it the user-side bubble background for each group position and the user-style image
 * rounding.
 */
using System;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Kontur.Elba.Mobile.Core.Chat.ChatData;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
	public class UserFileMessageViewHolder : BaseFileMessageViewHolder
	{
		private readonly View messageWrapper;

		public UserFileMessageViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public UserFileMessageViewHolder(View itemView, UI.ImagesCache imagesCache)
			: base(itemView, imagesCache)
		{
			messageWrapper = itemView.FindViewById<View>(Resource.Id.messageWrapper);
		}

		public static int LayoutId => Resource.Layout.chat_item_file_message_user;

		public override View GetOnClickView()
		{
			return messageWrapper;
		}

		protected override ChatMessageViewType[] SupportedTypes => new[] { ChatMessageViewType.UserFileMessage };

		protected override void SetStickingType(ChatMessageStickingType stickingType)
		{
			base.SetStickingType(stickingType);
			// Applied after the base handling, so this background replaces any set earlier for the
			// wrapper.
			messageWrapper?.SetBackgroundResource(StickingTypeToDrawableIdForUser(stickingType));
		}

		/// <summary>
		/// Gives the base class the user corner style for rounding file images.
		/// </summary>
		protected override Bitmap RoundImage(Bitmap image)
		{
			return RoundBitmapUser(image);
		}
	}
}
