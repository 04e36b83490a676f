using System.IO;

namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// The database file on the device.
    /// </summary>
    public interface IDatabaseFileManager
    {
        string FullFileName { get; }
        bool Exist { get; }
        Stream OpenReadStream();
    }
}
