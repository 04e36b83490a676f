/*
 * Sends one locally stored letter to the server. The shared organization scope is switched to the
 * command's organization, the letter is looked up by the command's Id, and it is passed to the
 * letters API.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Letters;
using Kontur.Elba.Mobile.Core.DomainModel.Letters;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class SaveLetterCommandHandler : ISynchronizationCommandHandler<SaveLetterCommand>
    {
        private readonly SelectedOrganizationScopeSingleton selectedOrganizationScope;
        private readonly ILettersApi lettersApi;

        public SaveLetterCommandHandler(SelectedOrganizationScopeSingleton selectedOrganizationScope, 
            ILettersApi lettersApi)
        {
            this.selectedOrganizationScope = selectedOrganizationScope;
            this.lettersApi = lettersApi;
        }

        public Task Execute(SaveLetterCommand command)
        {
            selectedOrganizationScope.ChangeOrganization(command.OrganizationId);

            var letter = selectedOrganizationScope.GetByIdOrDefault<Letter>(command.Id);

            // A letter that is no longer found yields a completed task instead of a call.
            return letter != null
                ? lettersApi.Save(letter)
                : Task.FromResult(true);
        }
    }
}
