/*
 * Hides a product name from autocomplete on the server by passing the command's name. The
 * organization id set by the queue is not used.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.Documents;
    using System.Threading.Tasks;

    public class HideFactureNameCommandHandler : ISynchronizationCommandHandler<HideFactureNameCommand>
    {
        private readonly IProductAutocompleteApi productAutocompleteApi;

        public HideFactureNameCommandHandler(IProductAutocompleteApi productAutocompleteApi)
        {
            this.productAutocompleteApi = productAutocompleteApi;
        }

        public Task Execute(HideFactureNameCommand command)
        {
            return this.productAutocompleteApi.HideProductAutocompleteItem(command.Name);
        }
    }
}
