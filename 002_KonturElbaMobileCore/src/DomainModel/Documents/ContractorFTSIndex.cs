/*
 * Full-text index row for contractors, with a searchable Name and a second string column.
 */
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
	public class ContractorFTSIndex : FulltextEntity
	{
		public string Name { get; set; }
		public string JustForUpgradeColumn2 { get; set; }
	}
}
