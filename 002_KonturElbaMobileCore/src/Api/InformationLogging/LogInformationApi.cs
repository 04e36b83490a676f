/*
 * Posts information log events to the server one at a time.
 */
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging;

namespace Kontur.Elba.Mobile.Core.Api.InformationLogging
{
    public class LogInformationApi : ILogInformationApi
    {
        private readonly IElbaEndpoint elba;

        public LogInformationApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        /// <summary>
        /// The wait happens before the request, so a second SendInfo call started during a send is
        /// held until the first one finishes.
        /// </summary>
        public async Task SendInfo(MobileLogInformationRequest information)
        {
            await semaphore.WaitAsync();
            try
            {
                await HttpHelpers.PostTo(elba, "MobileInformationEvent/SaveInfo")
                          .WithJsonBody(information)
                          .ExecuteAsync();
            }
            finally
            {
                // Releasing in finally keeps a failed request from leaving the semaphore taken,
                // which would block every later send.
                semaphore.Release();
            }
        }

        /// <summary>
        /// An initial count of 1 makes this a mutex shared by all calls on this instance.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
    }
}
