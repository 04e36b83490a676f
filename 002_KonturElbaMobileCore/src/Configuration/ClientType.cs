namespace Kontur.Elba.Mobile.Core.Configuration
{
    /// <summary>
    /// The kind of client, sent by name in the X-Client-Type header.
    /// </summary>
    public enum ClientType
    {
        AndroidNative,
        IPhoneNative
    }
}
