using System;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
	/// <summary>
	/// Immutable carrier: every value is fixed in the constructor and exposed read-only.
	/// </summary>
	public class EditDocumentItemViewModelInputData
	{
		public EditDocumentItemViewModelInputData(DocumentItem item, bool isPriceWithNds, bool isDocumentWithNds, bool isIncoming,
			MobileNdsRate? ndsRate, string[] controversialValues, DateTime? documentDate, bool showProductType, bool withRnpt = false)
		{
			ShowProductType = showProductType;
			IsIncoming = isIncoming;
			IsPriceWithNds = isPriceWithNds;
			Item = item;
			IsDocumentWithNds = isDocumentWithNds;
			NdsRate = ndsRate;
			// A null array becomes an empty one, so consumers can enumerate ControversialValues
			// without a null check; a passed array is kept as is, not copied.
			ControversialValues = controversialValues ?? new string[0];
			DocumentDate = documentDate;
			WithRnpt = withRnpt;
		}

		public DocumentItem Item { get; }
		public bool IsPriceWithNds { get; }
		public MobileNdsRate? NdsRate { get; }
		public bool IsDocumentWithNds { get; }
		public bool IsIncoming { get; }
		public string[] ControversialValues { get; }
		public DateTime? DocumentDate { get; }
		public bool ShowProductType { get; }
		public bool WithRnpt { get; }
	}
}
