/*
 * Per-user stored row that records whether the what's-new item matched by WhatsNewId has been
 * read.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	[Table("WhatsNewItemState")]
	public class WhatsNewItemState : UserEntity
	{
		public Guid WhatsNewId { get; set; }
		public bool IsRead { get; set; }
	}
}
