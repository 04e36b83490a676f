/*
 * Carries what recognition extracted from a document: the document, its items and its contractor,
 * plus an optional sum and the recognition info. Each extracted value is wrapped in
 * RecognitionResult, which pairs the entity with the names of the properties whose values are
 * uncertain.
 */
using System.Collections.Generic;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
	public class MobileDocumentRecognitionResult : DomainEntities.MobileOrganizationEntity
	{
		public MobileDocumentRecognitionInfo Info { get; set; }

		public RecognitionResult<MobileDocument> Document { get; set; }

		public RecognitionResult<MobileDocumentItem>[] DocumentItems { get; set; }

		public RecognitionResult<DomainEntities.Contractors.MobileContractor> Contractor { get; set; }

		public decimal? Sum { get; set; }
	}

	public class RecognitionResult<TEntity>
	{
		public TEntity Entity { get; set; }

		public List<string> UncertaintyPropertiesNames { get; set; }
	}
}
