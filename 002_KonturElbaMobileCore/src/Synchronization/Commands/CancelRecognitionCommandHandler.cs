/*
 * Forwards a queued cancel-recognition command to the recognition API with only the command's id.
 * The organization id that the queue sets on the command is not passed on.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.Documents;
    using System.Threading.Tasks;

    public class CancelRecognitionCommandHandler : ISynchronizationCommandHandler<CancelRecognitionCommand>
    {
        private readonly IDocumentRecognitionApi DocumentRecognitionApi;

        public CancelRecognitionCommandHandler(IDocumentRecognitionApi documentRecognitionApi)
        {
            DocumentRecognitionApi = documentRecognitionApi;
        }

        public async Task Execute(CancelRecognitionCommand command)
        {
            // Any exception reaches the queue, which keeps the task for a later run.
            await DocumentRecognitionApi.CancelRecognition(command.Id);
        }
    }
}
