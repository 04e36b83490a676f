/*
 * Holds the host, an optional port and the protocol of the server endpoint.
 */
namespace Kontur.Elba.Mobile.Core.Configuration
{
    public class ElbaEndpointSettings
    {
        public string Host { get; set; }
        public int? Port { get; set; }
        public string Protocol { get; set; }
    }
}
