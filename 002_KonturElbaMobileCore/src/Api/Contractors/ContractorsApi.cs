/*
 * Saves and deletes contractors and fetches the URL returned by GetFocusUrl for a contractor. Each
 * call is a single request built on the shared endpoint.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;

namespace Kontur.Elba.Mobile.Core.Api.Contractors
{
	public class ContractorsApi : IContractorsApi
	{
	    private readonly IElbaEndpoint elba;

	    public ContractorsApi(IElbaEndpoint elba)
	    {
	        this.elba = elba;
	    }

		public Task PublishContractor(Contractor contractor)
		{
			// The organization id comes from the contractor itself, not from any current
			// organization context.
			return elba.PostTo("MobileEditContractor/Save")
                       .WithOrganizationId(contractor.OrganizationId)
                       .WithJsonBody(contractor.ToMobile())
			           .ExecuteAsync();
		}

		public async Task<bool> DeleteContractor(Guid id, Guid organizationId)
		{
			// Deletion here is a GET, unlike the POST deletes of the bank account and document
			// APIs, and the server's bool is returned as is.
			var deleteResult = await elba.Get("MobileEditContractor/Delete")
										 .WithOrganizationId(organizationId)
				                         .WithQuery("id", id.ToString())
										 .ExecuteAsync<bool>()
                                         .ConfigureAwait(false);
			return deleteResult;
		}

		public async Task<string> GetFocusUrl(Guid contractorId)
		{
			// No organization id is attached; only the contractor id is sent.
			var url = await elba.Get("MobileEditContractor/GetFocusUrl")
				                .WithQuery("id", contractorId.ToString())
				                .ExecuteAsync<string>()
                                .ConfigureAwait(false);
			return url;
		}
	}
}
