/*
 * A single what's-new entry. It holds its id, title, banner, date and content, plus the topic
 * flags and availability conditions that WhatsNewRepository uses to decide whether a user sees it.
 */
using System;

namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	public class WhatsNewItem
	{
		public Guid Id { get; set; }
		public string Title { get; set; }
		public string BannerImage { get; set; }
		public DateTime Date { get; set; }
		public IWhatsNewContent Content { get; set; }
		public WhatsNewTopic Topic { get; set; }
		public bool IsAvailableForManager { get; set; }
		public string CustomTryButtonText { get; set; }
		public WhatsNewAvailability Available { get; set; }
	}
}
