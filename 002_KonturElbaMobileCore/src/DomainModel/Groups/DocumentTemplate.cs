/*
 * Organization-owned document template row, indexed by OrganizationId, whose custom placeholder
 * list is persisted as a JSON string column.
 */
using System;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.DomainModel.Groups
{
	[Table("DocumentTemplate")]
	public class DocumentTemplate : OrganizationEntity, IDefineIndexes<DocumentTemplate>
	{
		public string Name { get; set; }
		public MobileDocumentType DocumentType { get; set; }
		public MobileDocumentTemplateType TemplateType { get; set; }
		public bool Hidden { get; set; }
		public MobileLegalFormType? LegalForm { get; set; }
		public bool WithFacture { get; set; }

		/// <summary>
		/// Ignore keeps this property out of the table; CustomPlaceholdersValue holds the stored
		/// form.
		/// </summary>
		[Ignore]
		public string[] CustomPlaceholders
		{
			get
			{
				// A null or empty column is first set to the JSON of an empty array, so a read on
				// a fresh entity returns an empty array and also changes CustomPlaceholdersValue.
				if (string.IsNullOrEmpty(CustomPlaceholdersValue))
					CustomPlaceholdersValue = JsonSerializer.SerializeToString(new MobileCustomPlaceholder[0]);
				// Each read deserializes a new array, so edits to the returned array persist only
				// by assigning the property.
				return JsonSerializer.Deserialize<string[]>(CustomPlaceholdersValue);
			}
			set => CustomPlaceholdersValue = JsonSerializer.SerializeToString(value);
		}

		public string CustomPlaceholdersValue { get; set; }

		public void Define(IndexBuilder<DocumentTemplate> builder)
		{
			builder.Index(x => x.OrganizationId);
		}
	}
}
