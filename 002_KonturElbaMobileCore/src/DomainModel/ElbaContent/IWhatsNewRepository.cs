/*
 * Reads what's-new items and marks them read, one or all; the today's-item and unread-count
 * lookups default to the Undefined topic.
 */
using System;
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	public interface IWhatsNewRepository
	{
		WhatsNewItem GetById(Guid id);

		IEnumerable<WhatsNewItem> GetAll();

		void MarkAsRead(Guid id);

		void MarkAllAsRead();

		WhatsNewItem GetTodayUnreadWhatsNewItemOrDefault(WhatsNewTopic topic = WhatsNewTopic.Undefined);

		int GetUnreadCount(WhatsNewTopic topic = WhatsNewTopic.Undefined);
	}
}
