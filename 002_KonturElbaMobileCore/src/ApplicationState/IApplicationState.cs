/*
 * App-wide values: when the obsolete API version error was last shown, the last device hardware
 * id, and the IapApplicationState.
 */
using System;
using Kontur.Elba.Mobile.Core.Business.Iap;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    public interface IApplicationState
    {
        DateTime? TimeOfLastShowingObsoleteApiVersionException { get; set; }
        string LastDeviceHardwareId { get; set; }
        IapApplicationState IapApplicationState { get; set; }
    }
}
