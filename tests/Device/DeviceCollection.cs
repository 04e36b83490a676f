using Xunit;

namespace Tests.Device
{
    /// <summary>
    /// Tests that drive the app through the device runner. The app and the Android stand-in keep static state and the
    /// runner allows one device at a time, so these tests run one after another, never beside other tests.
    /// Put [Collection(DeviceCollection.Name)] on every class that launches a device.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class DeviceCollection
    {
        public const string Name = "Device";
    }
}
