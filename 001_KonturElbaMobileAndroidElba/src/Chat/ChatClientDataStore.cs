/*
 * Keeps the chat's messages and its last ChatInfo in a file key-value storage. Each is loaded
 * lazily on first use, and the whole message list is saved after every change. All access goes
 * through one lock, and every edit passes through ChangeMessages, which counts unread messages
 * before and after and raises UnreadMessagesCountChanged when the count moved. Each message
 * carries a timestamp that fixes its place in the list. The list is written with each message's
 * concrete type so it comes back as the same view class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Chat.ChatData;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.AndroidElba.Chat
{
	/// <summary>
	/// The chat messages and the last chat kept in the application's files. Messages are ordered
	/// by the time they were stored, or by the time given with them; the user's own messages never
	/// count as unread.
	/// </summary>
	public class ChatClientDataStore : IChatClientDataStore
	{
		private const string ChatInfoKey = "ChatLastInfo";
		private const string MessagesKey = "ChatMessages";

		private readonly IFileKeyValueStorage keyValueStorage;
		/// <summary>
		/// Guards the lazily loaded fields and the storage writes; the Messages property takes no
		/// lock of its own, so its callers must already hold this one.
		/// </summary>
		private readonly object sync = new object();
		private List<StoredMessage> messages;
		private ChatInfo lastChatInfo;
		/// <summary>
		/// Kept apart from lastChatInfo so that a stored null is read from storage only once.
		/// </summary>
		private bool lastChatInfoLoaded;

		public ChatClientDataStore(IFileKeyValueStorage keyValueStorage)
		{
			this.keyValueStorage = keyValueStorage;
		}

		public event Action<int> UnreadMessagesCountChanged;

		public ChatInfo LastChatInfo
		{
			get
			{
				lock (sync)
				{
					if (!lastChatInfoLoaded)
					{
						lastChatInfo = keyValueStorage.GetOrNull<ChatInfo>(ChatInfoKey);
						lastChatInfoLoaded = true;
					}

					return lastChatInfo;
				}
			}
			set
			{
				lock (sync)
				{
					lastChatInfo = value;
					lastChatInfoLoaded = true;
					// Null is saved too, and later reads return it without going back to storage.
					keyValueStorage.Save(ChatInfoKey, value);
				}
			}
		}

		public int UnreadMessagesCount
		{
			get
			{
				lock (sync)
					return Messages.Count(IsUnread);
			}
		}

		public bool HaveNoMessages
		{
			get
			{
				lock (sync)
					return Messages.Count == 0;
			}
		}

		public void AddMessage(ChatMessageView message, long? insertTimestamp)
		{
			ChangeMessages(list =>
			{
				var index = list.FindIndex(x => x.Message.Id == message.Id);
				// The timestamp is the given one; otherwise, when the message replaces one with
				// the same id, the old one; otherwise the current UTC ticks.
				var timestamp = insertTimestamp ?? (index >= 0 ? list[index].Timestamp : DateTime.UtcNow.Ticks);
				if (index >= 0)
					list.RemoveAt(index);

				// After the last message stored at the same time or earlier, so messages stored one
				// after another keep their order.
				var position = list.FindLastIndex(x => x.Timestamp <= timestamp) + 1;
				// Example: stored timestamps 10, 20, 20, 30 and a new 20 give FindLastIndex 2 and
				// position 3, just before 30; a timestamp below all of them gives -1 + 1 = 0, the
				// head of the list.
				list.Insert(position, new StoredMessage(message, timestamp));
			});
		}

		public void DeleteMessage(Guid id)
		{
			ChangeMessages(list => list.RemoveAll(x => x.Message.Id == id));
		}

		/// <summary>
		/// Marks the message and every one before it as read; with no id, all of them.
		/// </summary>
		public void MarkAsRead(Guid? id)
		{
			ChangeMessages(list =>
			{
				// An id that is not in the list gives -1, and so does an empty list; in both cases
				// the loop marks nothing.
				var last = id.HasValue ? list.FindIndex(x => x.Message.Id == id.Value) : list.Count - 1;
				for (var i = 0; i <= last; i++)
					list[i].Message.MessageIsRead = true;
			});
		}

		public ChatMessageView[] GetMessagesAbove(int count, Guid? topMessageId)
		{
			lock (sync)
			{
				var list = Messages;
				// The page ends just before the top message. Example: the top message at index 7
				// with count 5 gives start 2 and returns indexes 2 to 6, oldest first. An unknown
				// id returns nothing.
				var end = topMessageId.HasValue ? list.FindIndex(x => x.Message.Id == topMessageId.Value) : list.Count;
				if (end < 0)
					return Array.Empty<ChatMessageView>();
				var start = Math.Max(0, end - count);
				return list.Skip(start).Take(end - start).Select(x => x.Message).ToArray();
			}
		}

		public ChatMessageView[] GetMessagesBelow(int count, Guid lastMessageId)
		{
			lock (sync)
			{
				var list = Messages;
				var index = list.FindIndex(x => x.Message.Id == lastMessageId);
				if (index < 0)
					return Array.Empty<ChatMessageView>();
				return list.Skip(index + 1).Take(count).Select(x => x.Message).ToArray();
			}
		}

		public IEnumerable<ChatMessageView> GetAllNotSentMessages()
		{
			lock (sync)
			{
				// Turned into an array here so the list is read while the lock is still held.
				return Messages.Select(x => x.Message)
					.Where(x => x is ChatUserMessageView text && text.MessageSendType != MessageSendType.Sent
					            || x is ChatUserFileMessageView file && file.MessageSendType != MessageSendType.Sent)
					.ToArray();
			}
		}

		private List<StoredMessage> Messages
		{
			get
			{
				if (messages == null)
				{
					// Entries whose saved type no longer resolves come back as null and are
					// dropped.
					messages = (keyValueStorage.GetOrNull<SavedMessage[]>(MessagesKey) ?? new SavedMessage[0])
						.Select(x => x.Restore())
						.Where(x => x != null)
						.ToList();
				}

				return messages;
			}
		}

		private void ChangeMessages(Action<List<StoredMessage>> change)
		{
			int before, after;
			lock (sync)
			{
				before = Messages.Count(IsUnread);
				change(Messages);
				after = Messages.Count(IsUnread);
				keyValueStorage.Save(MessagesKey, Messages.Select(SavedMessage.From).ToArray());
			}

			// Handlers run after the lock is released, and only when the unread count actually
			// changed.
			if (before != after)
				UnreadMessagesCountChanged?.Invoke(after);
		}

		private static bool IsUnread(StoredMessage stored)
		{
			return !stored.Message.MessageIsRead && !ChatHelpers.IsUserMessage(stored.Message.Type);
		}

		private class StoredMessage
		{
			public StoredMessage(ChatMessageView message, long timestamp)
			{
				Message = message;
				Timestamp = timestamp;
			}

			public ChatMessageView Message { get; }
			/// <summary>
			/// Used only for ordering: AddMessage compares it to place a message and keeps it when
			/// a message is replaced.
			/// </summary>
			public long Timestamp { get; }
		}

		/// <summary>
		/// A message as written to the file: its own type, so the view comes back as it was stored.
		/// </summary>
		private class SavedMessage
		{
			public string Type { get; set; }
			public string Json { get; set; }
			public long Timestamp { get; set; }

			public static SavedMessage From(StoredMessage stored)
			{
				return new SavedMessage
				{
					Type = stored.Message.GetType().FullName,
					Json = stored.Message.SerializeToString(),
					Timestamp = stored.Timestamp
				};
			}

			public StoredMessage Restore()
			{
				var type = typeof(ChatMessageView).Assembly.GetType(Type);
				// The type is looked up by its full name, and only in the assembly that defines
				// ChatMessageView.
				return type == null ? null : new StoredMessage((ChatMessageView) JsonSerializer.Deserialize(type, Json), Timestamp);
			}
		}
	}
}
