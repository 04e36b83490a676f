/*
 * Carries changed contractors, deals, documents, document items and KDR lines together as one
 * settable bag. Contractors and deals are looked up by Guid, and DocumentItemsForDocuments groups
 * items under a Guid key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Deals;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;

namespace Kontur.Elba.Mobile.Core.Business
{
	public class ChangedDataAdaptedToFTS
	{
		public IDictionary<Guid, Contractor> Contractors { get; set; }
		
		public KdrLine[] KdrLines { get; set; }

		public Document[] Documents { get; set; }

		public ILookup<Guid, DocumentItem> DocumentItemsForDocuments { get; set; }

		public DocumentItem[] DocumentItems { get; set; }

		public IDictionary<Guid, Deal> Deals { get; set; }
	}
}
