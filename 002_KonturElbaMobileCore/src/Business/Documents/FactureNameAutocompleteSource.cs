/*
 * Supplies product-name suggestions for document lines, each with a price, unit, discount, product
 * type and stock amount. GetItems asks the server API for up to 50 matches while the network is
 * available. It falls back to a local index built from existing documents when the network is not
 * available or the request fails with a web or HTTP error. HideItem removes a name from the local
 * index, pushes a command to the server object and asks the API to hide it. Online lookups read
 * IsIncoming, and offline lookups read the separate flag set by SetIsOutcoming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Documents;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Business.Repositories;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// One suggestion; offline suggestions carry only name, unit and price, so Amount stays null
    /// and no stock text is shown for them.
    /// </summary>
    public class FactureNameAutocompleteItem : IAutocompleteSourceItem<FactureNameAutocompleteItem>
    {
        public string Name { get; set; }

        public string UnitName { get; set; }

        public decimal? Price { get; set; }

        public double? Amount { get; set; }

        public string GetTextValue()
        {
            return Name;
        }

        public string GetStockText()
        {
            // The amount and unit name follow the stock label; a null Amount gives an empty
            // string.
            return !ShowStockText() ? string.Empty : $"На складе {Amount} {UnitName}";
        }

        public bool ShowStockText()
        {
            return Amount.HasValue;
        }

        public bool LastItem { get; set; }

        public decimal? Discount { get; set; }

        public MobileProductType ProductType { get; set; }
    }

    public class FactureNameAutocompleteSource : IAutocompleteSource<FactureNameAutocompleteItem>
    {
        private readonly IProductAutocompleteApi productAutocompleteApi;
        private readonly FactureAutocompleteSearchIndexRepository factureAutocompleteSearchIndexRepository;
        private readonly INetworkAvailability networkAvailability;
        private readonly IServer server;

        public bool IsIncoming { get; set; }
        /// <summary>
        /// Read only by the offline lookup and set only through SetIsOutcoming.
        /// </summary>
        private bool IsOutcoming;

        public FactureNameAutocompleteSource(FactureAutocompleteSearchIndexRepository factureAutocompleteSearchIndexRepository,
            IProductAutocompleteApi productAutocompleteApi, INetworkAvailability networkAvailability, IServer server)
        {
            this.factureAutocompleteSearchIndexRepository = factureAutocompleteSearchIndexRepository;
            this.productAutocompleteApi = productAutocompleteApi;
            this.networkAvailability = networkAvailability;
            this.server = server;
        }

        public async Task<IEnumerable<FactureNameAutocompleteItem>> GetItems(string filter)
        {
            // When offline, the local index answers directly without trying the API.
            if (!networkAvailability.IsAvailable())
            {
                return GetFactureNamesFromExistedDocuments(filter);
            }

            try
            { 
                return await GetFactureNamesAsync(filter);
            }
            catch(Exception ex)
            {
                // Only network failures fall back to the local index; any other exception
                // propagates to the caller.
                if(ex is WebException || ex is HttpRequestException)
                {
                    return GetFactureNamesFromExistedDocuments(filter);
                }
                throw;
            }
        }

        public async Task HideItem(string name)
        {
            // The local index is updated first, so the name leaves offline suggestions at once.
            // The command then goes to the server object. Any exception from the direct API call
            // is caught and dropped, so a failed request does not fail the hide.
            factureAutocompleteSearchIndexRepository.DeleteIndex(name);

            var command = new HideFactureNameCommand(name);
            server.Push(command);

            try
            {
                await productAutocompleteApi.HideProductAutocompleteItem(name);
            }
            catch (Exception)
            {
            }
        }

        private async Task<IEnumerable<FactureNameAutocompleteItem>> GetFactureNamesAsync(string filter)
        {
            // At most 50 suggestions are requested; price and discount are cast to nullable
            // decimal.
            var factureNames = await productAutocompleteApi.GetProductAutocompleteItemsBySubstring(filter, 50, IsIncoming);

            return factureNames
                .Select(x => new FactureNameAutocompleteItem
                {
                    Name = x.Name,
                    Price = (decimal?)x.Price,
                    UnitName = x.Unit,
                    Discount = (decimal?)x.Discount,
                    Amount = x.Amount,
                    ProductType = x.ProductType
                });
        }

        private IEnumerable<FactureNameAutocompleteItem> GetFactureNamesFromExistedDocuments(string filter)
        {
            // Discount, Amount and ProductType are not filled here and keep their defaults.
            return factureAutocompleteSearchIndexRepository.GetList(filter, IsOutcoming)
                .Select(item => new FactureNameAutocompleteItem
                {
                    Name = item.Name,
                    UnitName = item.UnitName,
                    Price = item.Price
                });
        }

        public void SetIsOutcoming(bool isOutcoming)
        {
            IsOutcoming = isOutcoming;
        }
    }
}
