/*
 * Decides how a chat message joins its neighbours in a list, giving None, Top, Middle or Bottom.
 * The public overload fetches the previous, current and next items by position and treats
 * out-of-range positions as missing. The private overload then compares the current message with
 * each neighbour. Two messages stick when their dates are within the timeout (15 minutes unless
 * one is given) and they are of the same kind: both from the user, both from the same technician,
 * both Elbik or both NoTechnicians.
 */
using System;
using System.Collections.Generic;
using SimpleContainer.Annotations;

namespace Kontur.Elba.Mobile.Core.Chat.ChatData
{
	public static class ChatMessageStickingTypeCalculator
	{
		public static ChatMessageStickingType GetStickingType(
			int currentPosition,
			IReadOnlyList<ChatMessageView> items,
			TimeSpan? timeoutBetweenMessages = default)
		{
			var previousMessage = GetMessage(items, currentPosition - 1);
			var currentMessage = GetMessage(items, currentPosition);
			var nextMessage = GetMessage(items, currentPosition + 1);
			return GetStickingType(currentMessage, previousMessage, nextMessage, timeoutBetweenMessages);
		}

		private static ChatMessageView GetMessage(IReadOnlyList<ChatMessageView> items, int position)
		{
			if (position < 0 || position >= items.Count)
			{
				return null;
			}

			return items[position];
		}

		private static ChatMessageStickingType GetStickingType(
			[CanBeNull]ChatMessageView currentMessage,
			ChatMessageView previousMessage = null,
			ChatMessageView nextMessage = null,
			TimeSpan? timeoutBetweenMessages = default)
		{
			TimeSpan timeout = timeoutBetweenMessages ?? TimeSpan.FromMinutes(15);

			// A single-item list or a position outside the list never sticks.
			if (currentMessage == null || (previousMessage == null && nextMessage == null))
			{
				return ChatMessageStickingType.None;
			}

			// Example with the default timeout: a user message at 10:00, the current user message
			// at 10:05 and the next one at 10:30. The previous message sticks because the gap is 5
			// minutes, but the next does not because the gap is 25 minutes, so the result is
			// Bottom.
			if (CanStick(currentMessage, previousMessage, timeout))
			{
				if (CanStick(currentMessage, nextMessage, timeout))
				{
					return ChatMessageStickingType.Middle;
				}
				else
				{
					return ChatMessageStickingType.Bottom;
				}
			}
			else if (CanStick(currentMessage, nextMessage, timeout))
			{
				return ChatMessageStickingType.Top;
			}

			return ChatMessageStickingType.None;
		}

		private static bool CanStick(ChatMessageView current, ChatMessageView neighbour, TimeSpan timeout)
		{
			return neighbour != null && IsSameType(neighbour, current) && !IsTimeoutExpired(neighbour, current, timeout);
		}

		private static bool IsTimeoutExpired(ChatMessageView messageA, ChatMessageView messageB, TimeSpan timeout)
		{
			// Order does not matter because the absolute gap in seconds is compared. A gap exactly
			// equal to the timeout still counts as not expired.
			var timeBetweenMessagesInSeconds = Math.Abs((messageA.Date - messageB.Date).TotalSeconds);
			return timeBetweenMessagesInSeconds > Math.Abs(timeout.TotalSeconds);
		}

		private static bool IsSameType(ChatMessageView messageViewA, ChatMessageView messageViewB)
		{
			return
				IsSameTechnician(messageViewA, messageViewB) ||
				IsUserMessage(messageViewA, messageViewB);
		}

		private static bool IsSameTechnician(ChatMessageView messageViewA, ChatMessageView messageViewB)
		{
			Guid? GetTechnicianId(ChatMessageView message)
			{
				switch (message)
				{
					case ChatTechnicianMessageView technicianMessageView:
						return technicianMessageView.TechnicianId;
					case ChatTechnicianFileMessageView technicianFileMessageView:
						return technicianFileMessageView.TechnicianId;
				}

				return null;
			}

			// Elbik and NoTechnicians messages match their own kind without technician ids. Other
			// kinds compare technician ids, which only technician text and file messages provide,
			// and a message with no id never matches.
			if (messageViewA.Type == messageViewB.Type &&
				(messageViewA.Type == ChatMessageViewType.Elbik || messageViewA.Type == ChatMessageViewType.NoTechnicians))
			{
				return true;
			}

			var technicianIdA = GetTechnicianId(messageViewA);
			if (technicianIdA == null)
			{
				return false;
			}

			return technicianIdA.Equals(GetTechnicianId(messageViewB));
		}

		private static bool IsUserMessage(ChatMessageView messageViewA, ChatMessageView messageViewB)
		{
			return IsUserMessage(messageViewA) && IsUserMessage(messageViewB);
		}

		private static bool IsUserMessage(ChatMessageView message)
		{
			return message.Type == ChatMessageViewType.User ||
				message.Type == ChatMessageViewType.UserFile;
		}
	}
}
