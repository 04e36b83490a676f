/*
 * Gives the current abonent's settings named properties, on top of AbonentKeyValueStorage. It
 * covers the list of turned-on features, kept as one serialized string, and a flag for whether the
 * first recognition information has been shown. Because the storage ignores saves while no abonent
 * is current, both settings read as their defaults in that state.
 */
using Newtonsoft.Json;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    public class AbonentState
    {
        private readonly AbonentKeyValueStorage abonentKeyValueStorage;
        const string firstRecognitionInformationShowedKey = "firstRecognitionInformationShowed";
        const string turnedOnFeaturesKey = "turnedOnFeatures";
        
        public AbonentState(AbonentKeyValueStorage AbonentKeyValueStorage)
        {
            abonentKeyValueStorage = AbonentKeyValueStorage;
        }

        public MobileToggledFeature[] TurnedOnFeatures
        {
            get
            {
                var value = abonentKeyValueStorage.GetStringOrNull(turnedOnFeaturesKey);
                // A missing or empty value gives an empty array. So does a deserialization result
                // of null, on the next line, which means the getter never returns null.
                var toReturn = value.IsFilled() ? value.Deserialize<MobileToggledFeature[]>() : new MobileToggledFeature[0];
                return toReturn == null ? new MobileToggledFeature[0] : toReturn;
            }
            set
            {
                abonentKeyValueStorage.Save(turnedOnFeaturesKey, value.SerializeToString());
            }
        }

        public bool NeedShowFirstRecognitionInformation()
        {
            // Until the flag is saved, GetBoolOrFalse gives false, so this returns true.
            return !abonentKeyValueStorage.GetBoolOrFalse(firstRecognitionInformationShowedKey);
        }

        public void SaveFirstRecognitionInformationShowed()
        {
            abonentKeyValueStorage.Save(firstRecognitionInformationShowedKey, true);
        }
    }
}
