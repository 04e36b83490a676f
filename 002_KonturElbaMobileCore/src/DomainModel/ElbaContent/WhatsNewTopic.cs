using System;

namespace Kontur.Elba.Mobile.Core.DomainModel.ElbaContent
{
	/// <summary>
	/// The sections a news item is about; an item may name several.
	/// </summary>
	[Flags]
	public enum WhatsNewTopic
	{
		/// <summary>No particular section; as a filter it matches every item.</summary>
		Undefined = 0,
		None = Undefined,
		Documents = 1,
		DocumentsIncoming = 2,
		Money = 4,
		Contractors = 8,
		Letters = 16,
		Reports = 32,
		Chat = 64,
		PlannedPayments = 128,
		Requisites = 256,
		PinCode = 512,
	}
}
