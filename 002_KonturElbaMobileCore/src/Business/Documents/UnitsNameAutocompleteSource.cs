/*
 * Supplies unit-name suggestions, online from the product autocomplete API and offline, or after a
 * network failure, from the local UnitNameIndexRepository. Online results keep the API's order,
 * while local ones are sorted by name. Hiding a name removes it locally, pushes a hide command to
 * the server object and then calls the API directly, ignoring any error from that call.
 */
using Kontur.Elba.Mobile.Core.Api.Documents;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class UnitsNameAutocompleteSource : IAutocompleteSource<UnitsNameAutocompleteItem>
    {
        private readonly UnitNameIndexRepository unitNameIndexRepository;
        private readonly IProductAutocompleteApi productAutocompleteApi;
        private readonly INetworkAvailability networkAvailability;
        private readonly IServer server;

        public UnitsNameAutocompleteSource(UnitNameIndexRepository unitNameIndexRepository, IProductAutocompleteApi productAutocompleteApi,
                                           INetworkAvailability networkAvailability, IServer server)
        {
            this.unitNameIndexRepository = unitNameIndexRepository;
            this.productAutocompleteApi = productAutocompleteApi;
            this.networkAvailability = networkAvailability;
            this.server = server;
        }

        public async Task<IEnumerable<UnitsNameAutocompleteItem>> GetItems(string filter)
        {
            // Offline, no request is attempted and the local index answers at once.
            if (!networkAvailability.IsAvailable())
                return GetUnitsNamesFromExistedDocuments(filter);

            try
            {
                return await GetUnitsNamesAsync(filter);
            }
            catch (Exception exception)
            {
                // Only WebException and HttpRequestException fall back to local names; any other
                // exception is rethrown by the bare throw, which keeps its stack trace.
                if (exception is WebException
                    || exception is HttpRequestException)
                    return GetUnitsNamesFromExistedDocuments(filter);

                throw;
            }
        }

        /// <summary>
        /// The local index is updated first, so offline suggestions lose the name even if the API
        /// call below fails; that failure is swallowed and the hide still completes.
        /// </summary>
        public async Task HideItem(string name)
        {
            unitNameIndexRepository.DeleteIndex(name);
            server.Push(new HideFactureUnitCommand(name));
            try
            {
                await productAutocompleteApi.HideProductUnitAutocompleteItem(name);
            }
            catch (Exception exception) { }
        }

        private async Task<IEnumerable<UnitsNameAutocompleteItem>> GetUnitsNamesAsync(string filter)
        {
            // Asks the API for at most 50 names containing the filter.
            return (await productAutocompleteApi.GetUnitAutocompleteItemsBySubstring(filter, 50)).Select(x => new UnitsNameAutocompleteItem { Name = x });
        }

        private IEnumerable<UnitsNameAutocompleteItem> GetUnitsNamesFromExistedDocuments(string filter)
        {
            // OrderBy uses the default string comparer, so the order is culture-sensitive.
            return unitNameIndexRepository.GetUnitNames(filter).Select(x => new UnitsNameAutocompleteItem { Name = x }).OrderBy(x => x.Name);
        }
    }
}
