using System;

namespace Kontur.Elba.Mobile.Core.Network
{
    public interface INetworkAvailability
    {
        bool IsAvailable();

        /// <summary>
        /// Calls back each time the network becomes available, until the result is disposed.
        /// </summary>
        IDisposable WhenAvailable(Action callback);

        /// <summary>
        /// Calls back each time the network is lost, until the result is disposed.
        /// </summary>
        IDisposable WhenUnavailable(Action callback);
    }
}
