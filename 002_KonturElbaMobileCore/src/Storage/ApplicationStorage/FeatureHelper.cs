/*
 * Answers whether a feature is switched on by looking it up in the turned-on list stored in
 * AbonentState.
 */
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    public class FeatureHelper
    {
        private readonly AbonentState abonentState;

        public FeatureHelper(AbonentState abonentState)
        {
            this.abonentState = abonentState;
        }

        public bool IsTurnedOn(MobileToggledFeature mobileToggledFeature)
        {
            // Each use of TurnedOnFeatures reads and deserializes the stored value again, so this
            // line does it twice.
            return !abonentState.TurnedOnFeatures.IsEmpty() && abonentState.TurnedOnFeatures.Contains(mobileToggledFeature);
        }
    }
}
