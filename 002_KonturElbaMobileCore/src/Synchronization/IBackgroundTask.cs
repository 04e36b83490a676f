using System;

namespace Kontur.Elba.Mobile.Core.Synchronization
{
    /// <summary>
    /// Keeps the application working in the background until the result is disposed.
    /// </summary>
    public interface IBackgroundTask
    {
        IDisposable Register();
    }
}
