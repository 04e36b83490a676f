/*
 * Shows a file message sent by the technician. The base class fills in the file content, and this
 * class adds the technician's avatar and name. SetStickingType picks the technician bubble
 * background from the row's position in a group of messages, and decides whether the avatar and
 * name appear. RoundImage hands image rounding to the technician variant from the base class.
 */
using System;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.Chat.ChatData;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
	public class TechnicianFileMessageViewHolder : BaseFileMessageViewHolder
	{
		private readonly View messageWrapper;

		private readonly ImageView
			avatar;

		private readonly TextView
			name;

		public TechnicianFileMessageViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public TechnicianFileMessageViewHolder(View itemView, UI.ImagesCache imagesCache)
			: base(itemView, imagesCache)
		{
			messageWrapper = itemView.FindViewById<View>(Resource.Id.messageWrapper);
			avatar = itemView.FindViewById<ImageView>(Resource.Id.avatarImageView);
			name = itemView.FindViewById<TextView>(Resource.Id.technicianNameTextView);
			// Tints the file progress bar white; the bar is not kept in a field because nothing
			// else here changes it.
			itemView.FindViewById<ProgressBar>(Resource.Id.fileProgressBar)?.IndeterminateDrawable?.SetColorFilter(Color.White, PorterDuff.Mode.SrcIn);
		}

		public static int LayoutId => Resource.Layout.chat_item_file_message_technician;

		protected override ChatMessageViewType[] SupportedTypes
			=> new[] { ChatMessageViewType.TechnicianFileMessage };

		protected override void Bind(ChatMessageView message)
		{
			// Runs the base binding first, so the file part is filled before the
			// technician-specific fields.
			base.Bind(message);
			if (message is ChatTechnicianFileMessageView msg)
			{
				name.Text = msg.Name;
				// Loads the technician photo into the avatar through the image cache that the base
				// constructor received.
				imagesCache.LoadSmallRoundImageInto(msg.TechnicianPhoto, avatar);
			}
		}

		protected override void SetStickingType(ChatMessageStickingType stickingType)
		{
			base.SetStickingType(stickingType);
			// The background drawable depends on the sticking type, giving each group position its
			// own bubble shape.
			messageWrapper?.SetBackgroundResource(StickingTypeToDrawableIdForTechnician(stickingType));
			// Avatar and name show for Top and standalone rows; other rows keep the avatar's space
			// with Invisible so bubbles stay aligned.
			var isTop = stickingType != ChatMessageStickingType.Middle &&
						stickingType != ChatMessageStickingType.Bottom;
			avatar.Visibility = isTop ? ViewStates.Visible : ViewStates.Invisible;
			name.Visibility = isTop.ToVisible();
		}

		public override View GetOnClickView()
		{
			return messageWrapper;
		}

		/// <summary>
		/// Used by the base class to shape file images with the technician's corner style.
		/// </summary>
		protected override Bitmap RoundImage(Bitmap image)
		{
			return RoundBitmapTechnician(image);
		}
	}
}
