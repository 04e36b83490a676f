/*
 * Reports network connectivity from Android's ConnectivityManager and lets callers subscribe to
 * changes. The first WhenAvailable or WhenUnavailable call registers one broadcast receiver for
 * connectivity-change intents, using the context from ContextKeeper. On each broadcast the
 * receiver re-reads the current state. When connected, it tells NetworkStateAvailability, and
 * then, if the application container exists, it raises Callbacks on the NetworkAvailability
 * instance the container returns. Each subscription adds a filtering delegate to Callbacks and
 * returns a disposable that removes it.
 */
using System;
using Android.Content;
using Android.Net;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Shared;
using SimpleContainer;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class NetworkAvailability : INetworkAvailability
    {
        private readonly object registerSync = new object();
        /// <summary>
        /// This flag is set only after a successful registration; it stays false when no context is
        /// available, so a later subscription tries again.
        /// </summary>
        private bool receiverRegistered;

        private void RegisterReceiverIfNeed()
        {
            if (receiverRegistered)
                return;

            lock (registerSync)
            {
                // Without a context the method returns early, and callbacks added in the meantime
                // hear nothing until a later call succeeds.
                Context context = ContextKeeper.Instance.SafetyGet(ContextGet.RegisterReceiver);
                if (context == null) return;
                var receiver = new ConnectivityChangeReceiver();
                var inf = new IntentFilter(ConnectivityManager.ConnectivityAction);
                context.RegisterReceiver(receiver, inf);
                receiverRegistered = true;
            }
        }

        private class ConnectivityChangeReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                // The state is queried again rather than read from the intent, and connecting
                // counts as available.
                bool isEnabled = NetworkIsAvailable();
                if (isEnabled)
                    NetworkStateAvailability.Instance.NetAvailable();

                // Before the application container exists, only NetworkStateAvailability is
                // notified.
                if (ElbaApplication.Container == null)
                    return;

                // Callbacks reach only the instance the container resolves, not other instances of
                // this class.
                ElbaApplication.Container.Get<NetworkAvailability>().CallCallbacks(isEnabled);
            }
        }

        private event Action<bool> Callbacks;

        public bool IsAvailable()
        {
            return NetworkIsAvailable();
        }

        public IDisposable WhenUnavailable(Action callback)
        {
            RegisterReceiverIfNeed();
            // Each call adds its own local function, so disposing removes exactly this
            // subscription.
            Callbacks += OnStateChanged;
            return new ActionDisposable(() => Callbacks -= OnStateChanged);

            void OnStateChanged(bool state)
            {
                // Only transitions reported as unavailable reach the callback.
                if (!state)
                    callback?.Invoke();
            }
        }

        public IDisposable WhenAvailable(Action callback)
        {
            RegisterReceiverIfNeed();
            Callbacks += OnStateChanged;
            return new ActionDisposable(() => Callbacks -= OnStateChanged);

            void OnStateChanged(bool state)
            {
                if (state)
                    callback?.Invoke();
            }
        }

        /// <summary>
        /// Returns true only for an active network that is connected or connecting over Wi-Fi; a
        /// missing manager or no active network gives false.
        /// </summary>
        public static bool IsWiFi(Context context)
        {
            var connectivityManager = ConnectivityManager.FromContext(context);

            if (connectivityManager == null)
                return false;

            NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo;

            return networkInfo != null && networkInfo.IsConnectedOrConnecting && networkInfo.Type == ConnectivityType.Wifi;
        }

        private void CallCallbacks(bool isEnabled)
        {
            Callbacks?.Invoke(isEnabled);
        }

        private static bool NetworkIsAvailable()
        {
            // This uses the application context directly, so it works even when ContextKeeper
            // holds no context.
            ConnectivityManager cm = ConnectivityManager.FromContext(Android.App.Application.Context);

            if (cm == null)
                return false;
                
            NetworkInfo network = cm.ActiveNetworkInfo;
            return network != null && network.IsConnectedOrConnecting;
        }
    }
}
