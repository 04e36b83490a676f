/*
 * Shows a system line in the chat: either a status text with an optional grey spinner, or a line
 * saying the technician is typing. TechnicianTyping decides which of the two is visible. The
 * spinner and the text's right padding are switched together, so the text never runs under the
 * spinner. Unbind clears the text and hides the spinner but leaves the wrapper and typing
 * visibility as the last Bind set them.
 */
using System;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Chat.ChatData;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
	public class SystemMessageViewHolder : BaseChatMessageViewHolder
	{
		private readonly Android.Widget.TextView
			loadingText;

		private readonly Android.Widget.ProgressBar indicator;

		private readonly int textRightMargin;
		private readonly Android.Widget.TextView typingMessage;
		private readonly Android.Widget.RelativeLayout messageWrapper;

		public SystemMessageViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public SystemMessageViewHolder(View itemView)
			: base(itemView)
		{
			loadingText = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.loadingIndicator);
			typingMessage = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.typing);
			messageWrapper = itemView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.messageWrapper);
			indicator = itemView.FindViewById<Android.Widget.ProgressBar>(Resource.Id.loadingIndicatorProgressBar);
			// Tints the indeterminate spinner grey; the null-conditionals let a layout without the
			// bar or its drawable pass here.
			indicator?.IndeterminateDrawable?.SetColorFilter(Color.ParseColor("#919191"), PorterDuff.Mode.SrcIn);
			// 36 dp is converted to pixels once per holder and reused as the right padding that
			// makes room for the spinner.
			textRightMargin = IntegerHelpers.DpIntoPixels(36, itemView.Context);
		}

		public static int LayoutId => Resource.Layout.chat_item_loading;

		protected override void Bind(ChatMessageView message)
		{
			if (message is ChatSystemMessageView msg)
			{
				loadingText.Text = msg.Text;
				SetIndicatorVisibility(msg.WithLoader);
				// Exactly one of the two views is visible: the text-and-spinner wrapper, or the
				// typing line.
				messageWrapper.Visibility = (!msg.TechnicianTyping).ToVisible();
				typingMessage.Visibility = msg.TechnicianTyping.ToVisible();
				// The typing text is set even when the line is hidden, so it is ready if a later
				// bind shows it.
				typingMessage.Text = $"{msg.TechnicianName} печатает...";
			}
		}

		public override void Unbind()
		{
			loadingText.Text = string.Empty;
			SetIndicatorVisibility(false);
		}

		private void SetIndicatorVisibility(bool value)
		{
			// Only the right padding changes: textRightMargin pixels while the spinner shows, 0
			// otherwise; left, top and bottom keep their current values.
			loadingText.SetPadding(loadingText.PaddingLeft, loadingText.PaddingTop, value ? textRightMargin : 0,
				loadingText.PaddingBottom);
			indicator.Visibility = value.ToVisible();
		}

		public override View GetOnClickView()
		{
			return loadingText;
		}

		protected override ChatMessageViewType[] SupportedTypes => new[] { ChatMessageViewType.System };
	}
}
