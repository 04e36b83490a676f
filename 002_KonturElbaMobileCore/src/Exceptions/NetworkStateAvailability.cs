/*
 * Lazily created singleton holding one flag that records whether the no-network alert has
 * appeared. AllertAppeared sets the flag, NetAvailable clears it, and NetFirstTimeUnavailable
 * returns it.
 */
namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class NetworkStateAvailability
    {
        private static NetworkStateAvailability instance;
        private bool networkUnavailableAllertAppeared;

        private NetworkStateAvailability() { }

        public static NetworkStateAvailability Instance => instance ?? (instance = new NetworkStateAvailability());

        public bool NetFirstTimeUnavailable()
        {
            // Returns true once the alert has appeared, which makes ExceptionsHandler skip showing
            // it again.
            return networkUnavailableAllertAppeared;
        }

        public void AllertAppeared()
        {
            networkUnavailableAllertAppeared = true;
        }

        public void NetAvailable()
        {
            networkUnavailableAllertAppeared = false;
        }
    }
}
