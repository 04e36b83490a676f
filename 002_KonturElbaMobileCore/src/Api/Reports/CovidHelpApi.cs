/*
 * Saves a COVID help form for a reporting task by posting the model with the task identity
 * attached.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

#pragma warning disable CS1591

namespace Kontur.Elba.Mobile.Core.Api.Reports {
    public class CovidHelpApi : ICovidHelpApi {
        private readonly IElbaEndpoint elba;

        public CovidHelpApi(IElbaEndpoint elba) {
            this.elba = elba;
        }

        /// <summary>
        /// The reply is deserialized as MobileCovidHelpSaveModel and then discarded, so callers
        /// only learn whether the request finished.
        /// </summary>
        public async Task Save(MobileTaskIdentity taskIdentity, MobileCovidHelpSaveModel viewData) {
            await elba.PostTo("MobileCovidHelp/Save")
                      .WithMobileTaskIdentity(taskIdentity)
                      .WithJsonBody(viewData)
                      .ExecuteAsync<MobileCovidHelpSaveModel>()
                      .ConfigureAwait(false);
        }
    }
}
