/*
 * Content-type strings for request headers. They are held in static writable fields shared by
 * every caller.
 */
namespace Kontur.Elba.Mobile.Core.Network
{
    public class MimeType
    {
        public static string Json = "application/json; charset=utf-8";
        public static string Form = "application/x-www-form-urlencoded";
        public static string Binary = "application/octet-stream";
    }
}
