/*
 * Substring-based autocomplete for product and unit names, capped by a caller-given limit, plus
 * calls that hide a product or unit suggestion by its name.
 */
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Api.Documents
{
    public interface IProductAutocompleteApi
    {
        Task<MobileProductReferenceItem[]> GetProductAutocompleteItemsBySubstring(string query, int limit, bool isIncoming);
        Task<string[]> GetUnitAutocompleteItemsBySubstring(string query, int limit);
        Task HideProductAutocompleteItem(string name);
        Task HideProductUnitAutocompleteItem(string name);
    }
}
