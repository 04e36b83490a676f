/*
 * Looks up data by INN: either a single organization contract object or an array of contractor
 * domain models.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Api.Focus
{
    public interface IFocusApi
    {
        Task<MobileOrganization> GetOrganization(string inn);
        Task<Contractor[]> GetContractors(string inn);
    }
}
