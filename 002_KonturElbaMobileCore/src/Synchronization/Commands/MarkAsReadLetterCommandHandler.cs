/*
 * Forwards a mark-as-read request for one letter, identified by the command's Id and
 * OrganizationId, straight to the letters API with no local lookup.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Letters;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class MarkAsReadLetterCommandHandler : ISynchronizationCommandHandler<MarkAsReadLetterCommand>
    {
        private readonly ILettersApi lettersApi;

        public MarkAsReadLetterCommandHandler(ILettersApi lettersApi)
        {
            this.lettersApi = lettersApi;
        }

        public Task Execute(MarkAsReadLetterCommand command)
        {
            return lettersApi.MarkAsRead(command.Id, command.OrganizationId);
        }
    }
}
