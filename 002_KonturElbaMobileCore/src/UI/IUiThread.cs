using System;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// Runs actions on the platform's UI thread.
    /// </summary>
    public interface IUiThread
    {
        void Invoke(Action action);
    }
}
