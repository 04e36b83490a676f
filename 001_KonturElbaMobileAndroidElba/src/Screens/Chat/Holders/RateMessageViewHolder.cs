/*
 * Shows a chat rating message as five tappable stars with a thanks label under them. Bind copies
 * the message's stored rating into the holder, and Unbind resets the holder to zero stars with no
 * message. A star tap sets the rating, redraws the stars, shows the thanks label and passes the
 * new value with the bound message to the callback. The thanks label and the star-row background
 * always switch together in ChangeThanksVisibility, so a bound nonzero rating looks the same as
 * one just tapped.
 */
using System;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Chat.ChatData;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
	public class RateMessageViewHolder : BaseChatMessageViewHolder
	{
		/// <summary>
		/// Holds the message from the last Bind and is cleared by Unbind; a tap in between passes
		/// null to onRatingChanged.
		/// </summary>
		private ChatRatingMessageView currentMessage;
		private readonly Action<int, ChatRatingMessageView> onRatingChanged;
		private int currentRating;
		private readonly Android.Widget.TextView messageView;
		private readonly Android.Widget.LinearLayout starsWrapper;
		private readonly Android.Widget.ImageView[] stars;
		private readonly Android.Widget.TextView thanks;

		public RateMessageViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public RateMessageViewHolder(View itemView, Action<int, ChatRatingMessageView> onRatingChanged)
			: base(itemView)
		{
			this.onRatingChanged = onRatingChanged;
			messageView = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.messageTextView);
			starsWrapper = itemView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.linearLayout1);
			thanks = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.thanksTextView);
			stars = new[]
			{
				itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.firstStarImageView),
				itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.secondStarImageView),
				itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.thirdStarImageView),
				itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.fourthStarImageView),
				itemView.FindViewById<Android.Widget.ImageView>(Resource.Id.fifthStarImageView)
			};
			AddStarsListeners();
		}

		private void AddStarsListeners()
		{
			for (var i = 0; i < stars.Length; i++)
			{
				// A for-loop variable is shared by every lambda, so without this copy each star's
				// handler would read the final value 5 and report a rating of 6.
				var localIndex = i;
				stars[i].Click += (sender, args) => { OnStarClick(localIndex); };
			}
		}

		private void OnStarClick(int starIndex)
		{
			// Star indexes are zero-based and ratings one-based: tapping the third star (index 2)
			// gives rating 3.
			currentRating = starIndex + 1;
			RedrawStars(currentRating);
			ChangeThanksVisibility(true);
			onRatingChanged?.Invoke(currentRating, currentMessage);
		}

		/// <summary>
		/// Fills the first ratedCount stars and empties the rest; for example, 2 fills stars 0 and
		/// 1 and empties stars 2 to 4, and 0 empties all five.
		/// </summary>
		private void RedrawStars(int ratedCount)
		{
			foreach (var star in stars.Take(ratedCount))
			{
				star.SetImageResource(Resource.Drawable.star_full);
			}

			foreach (var star in stars.Skip(ratedCount))
			{
				star.SetImageResource(Resource.Drawable.star_empty);
			}
		}

		public static int LayoutId => Resource.Layout.chat_item_rate_message;

		protected override ChatMessageViewType[] SupportedTypes => new[] { ChatMessageViewType.Rate };

		protected override void Bind(ChatMessageView message)
		{
			if (message is ChatRatingMessageView msg)
			{
				currentRating = msg.Rating;
				currentMessage = msg;
				// A stored rating of 0 means not yet rated, so the thanks label stays hidden and
				// the other background is used.
				ChangeThanksVisibility(currentRating > 0);
				RedrawStars(currentRating);
				messageView.Text = ChatHelpers.GetChatRatingMessageText(msg);
			}
		}

		public override void Unbind()
		{
			base.Unbind();
			currentMessage = null;
			currentRating = 0;
			ChangeThanksVisibility(false);
			RedrawStars(0);
			messageView.Text = string.Empty;
		}

		/// <summary>
		/// Besides showing or hiding the thanks label, swaps the star row's background drawable, so
		/// the row's bubble style follows whether a rating exists.
		/// </summary>
		private void ChangeThanksVisibility(bool value)
		{
			thanks.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
			var drawableId = value
				? Resource.Drawable.user_message_background
				: Resource.Drawable.opponent_message_background;
			starsWrapper.SetBackgroundResource(drawableId);
		}

		public override View GetOnClickView()
		{
			return starsWrapper;
		}
	}
}
