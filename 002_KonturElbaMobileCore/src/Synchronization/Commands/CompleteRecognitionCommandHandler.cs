/*
 * Forwards a queued complete-recognition command to the recognition API with only the command's
 * id. The organization id is not passed on.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.Documents;
    using System.Threading.Tasks;

    public class CompleteRecognitionCommandHandler : ISynchronizationCommandHandler<CompleteRecognitionCommand>
    {
        private readonly IDocumentRecognitionApi DocumentRecognitionApi;

        public CompleteRecognitionCommandHandler(IDocumentRecognitionApi documentRecognitionApi)
        {
            DocumentRecognitionApi = documentRecognitionApi;
        }

        public async Task Execute(CompleteRecognitionCommand command)
        {
            // Any exception reaches the queue, which keeps the task for a later run.
            await DocumentRecognitionApi.CompleteRecognition(command.Id);
        }
    }
}
