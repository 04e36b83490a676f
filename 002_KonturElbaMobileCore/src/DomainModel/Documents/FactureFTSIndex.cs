/*
 * Extends FulltextEntity with a name, unit name, optional price and an IsOutcomingDoc flag.
 */
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
    public class FactureFTSIndex : FulltextEntity
    {
        public string Name { get; set; }
        public string UnitName { get; set; }
        public decimal? Price { get; set; }

        public bool IsOutcomingDoc { get; set; }

        public string FakeFieldForUpdates3 { get; set; } = null;
    }
}
