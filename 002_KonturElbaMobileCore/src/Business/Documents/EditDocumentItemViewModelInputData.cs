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
		/// <summary>
		/// The item of a document: its prices with or without NDS, its NDS, direction and the NDS
		/// rate of its last item, the fields recognition was unsure of (recognitionInfo). Items of
		/// the documents numbered in order, line by line (withNumberOrder: a UPD, a supplemental),
		/// show their product type.
		/// </summary>
		public EditDocumentItemViewModelInputData(DocumentItem documentItem, bool documentIsPriceWithNds, bool documentWithNds, bool documentIsIncoming,
			MobileNdsRate? documentLastNdsRate, string[] recognitionInfo, DateTime? documentDate, bool withNumberOrder, bool withRnpt = false)
		{
			ShowProductType = withNumberOrder;
			IsIncoming = documentIsIncoming;
			IsPriceWithNds = documentIsPriceWithNds;
			Item = documentItem;
			IsDocumentWithNds = documentWithNds;
			NdsRate = documentLastNdsRate;
			// A null array becomes an empty one, so consumers can enumerate ControversialValues
			// without a null check; a passed array is kept as is, not copied.
			ControversialValues = recognitionInfo ?? new string[0];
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
