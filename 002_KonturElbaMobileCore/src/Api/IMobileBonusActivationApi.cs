/*
 * Activates a bonus on the server and returns the activation result.
 */
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Api
{
    public interface IMobileBonusActivationApi
    {
        Task<MobileBonusActivationResult> Activate();
    }
}
