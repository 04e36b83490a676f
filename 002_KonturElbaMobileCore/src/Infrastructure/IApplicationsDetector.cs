namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    /// <summary>
    /// Tells whether another application is installed on the device.
    /// </summary>
    public interface IApplicationsDetector
    {
        bool HaveApplication(Applications application);
    }
}
