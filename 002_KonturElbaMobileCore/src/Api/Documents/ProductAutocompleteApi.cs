/*
 * Queries and trims the server's product and unit autocomplete lists for the current organization.
 * Each call reads the organization through Require, not GetOrDefault as the documents APIs do.
 * Suggestions are searched by substring with a caller-given limit, and the hide calls act on a
 * suggestion by its name.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Api.Documents
{
	public class ProductAutocompleteApi : IProductAutocompleteApi
	{
	    private readonly IElbaEndpoint elba;
	    private readonly IOrganizationContext organizationContext;

	    public ProductAutocompleteApi(IElbaEndpoint elba, IOrganizationContext organizationContext)
	    {
	        this.elba = elba;
	        this.organizationContext = organizationContext;
	    }

	    /// <summary>
	    /// limit and isIncoming are sent in their string forms; for example, limit 10 and true
	    /// become "10" and "True".
	    /// </summary>
	    public Task<MobileProductReferenceItem[]> GetProductAutocompleteItemsBySubstring(string query, int limit, bool isIncoming)
	    {
	        return elba.Get("MobileProductAutocomplete/GetProductAutocompleteItemsBySubstring")
	                   .WithOrganizationId(organizationContext.Require())
	                   .WithQuery("query", query)
	                   .WithQuery("limit", limit.ToString())
                       .WithQuery("isIncoming", isIncoming.ToString())
                       .ExecuteAsync<MobileProductReferenceItem[]>();
        }

		/// <summary>
		/// Uses the same query shape as the product lookup, but without the isIncoming flag, and
		/// returns plain unit strings.
		/// </summary>
		public Task<string[]> GetUnitAutocompleteItemsBySubstring(string query, int limit)
		{
			return elba.Get("MobileProductAutocomplete/GetUnitAutocompleteItemsBySubstring")
			           .WithOrganizationId(organizationContext.Require())
			           .WithQuery("query", query)
			           .WithQuery("limit", limit.ToString())
			           .ExecuteAsync<string[]>();
		}

		public Task HideProductAutocompleteItem(string name)
		{
			return elba.PostTo("MobileProductAutocomplete/HideAutoCompleteItem")
			           .WithOrganizationId(organizationContext.Require())
			           .WithQuery("name", name)
			           .ExecuteAsync();
		}

		/// <summary>
		/// Hiding a unit uses its own endpoint, and the name is sent exactly as given.
		/// </summary>
		public Task HideProductUnitAutocompleteItem(string name)
		{
			return elba.PostTo("MobileProductAutocomplete/HideUnitAutoCompleteItem")
			           .WithOrganizationId(organizationContext.Require())
			           .WithQuery("name", name)
			           .ExecuteAsync();
		}
	}
}
