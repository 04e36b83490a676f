/*
 * Holds a name entered for a facture and whether it names a product or a unit.
 */
namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class FactureInputData
    {
        public string Name { get; set; }

        public FactureInputDataType Type { get; set; }

        public enum FactureInputDataType
        {
            FactureName,
            FactureUnit
        }
    }
}
