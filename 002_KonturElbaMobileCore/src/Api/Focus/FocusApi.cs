/*
 * Looks up organization and contractor requisites by INN through two POST endpoints. The INN is
 * sent as a query parameter. The single-organization lookup turns any result count other than one
 * into a FocusException with a Russian message that asks the user to fill in the details by hand.
 */
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;

namespace Kontur.Elba.Mobile.Core.Api.Focus
{
    public class FocusApi : IFocusApi
    {
        private readonly IElbaEndpoint elba;

        public FocusApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task<MobileOrganization> GetOrganization(string inn)
        {
            var organizations = await HttpHelpers.PostTo(elba, "MobileFindOrganizationRequisites/FindOrganization")
                .WithQuery("inn", inn)
                .ExecuteAsync<MobileOrganization[]>()
                .ConfigureAwait(false);

            // FirstOrDefault here can only return the one element, because the length is exactly
            // 1.
            if (organizations.Length == 1)
                return organizations.FirstOrDefault();

            // Two or more matches are treated as ambiguous rather than picking one.
            if (organizations.Length > 1)
                throw new FocusException("По данному ИНН найдено более одной организации. Пожалуйста, заполните реквизиты вручную.");

            // An empty array reaches this line, and the user is told no organization was found.
            throw new FocusException("По данному ИНН организации не найдено. Пожалуйста, заполните реквизиты вручную.");
        }

        public async Task<Contractor[]> GetContractors(string inn)
        {
            var contractors = await HttpHelpers
                                   .PostTo(elba, "MobileFindOrganizationRequisites/FindContractor")
                                   .WithQuery("inn", inn)
                                   .ExecuteAsync<MobileContractor[]>()
                                   .ConfigureAwait(false);

            // Each server contractor is mapped to the local domain type. An empty response gives
            // an empty array.
            return contractors.Select(Converter.ToLocal).ToArray();
        }
    }

    /// <summary>
    /// Its message is shown text written for the user, not diagnostic detail.
    /// </summary>
    public class FocusException : System.Exception
    {
        public FocusException(string message)
            : base(message)
        {
        }
    }
}
