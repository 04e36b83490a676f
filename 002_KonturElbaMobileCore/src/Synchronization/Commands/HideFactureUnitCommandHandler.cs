/*
 * Hides a unit name from product-unit autocomplete on the server using the command's name. The
 * organization id on the command is not used.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.Documents;
    using System.Threading.Tasks;

    public class HideFactureUnitCommandHandler : ISynchronizationCommandHandler<HideFactureUnitCommand>
    {
        private readonly IProductAutocompleteApi productAutocompleteApi;

        public HideFactureUnitCommandHandler(IProductAutocompleteApi productAutocompleteApi)
        {
            this.productAutocompleteApi = productAutocompleteApi;
        }

        public Task Execute(HideFactureUnitCommand command)
        {
            return this.productAutocompleteApi.HideProductUnitAutocompleteItem(command.Name);
        }
    }
}
