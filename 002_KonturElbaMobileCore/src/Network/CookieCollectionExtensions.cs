/*
 * Reads cookie values by name from a CookieCollection, with one fixed name for the remember-me
 * token. A lookup gives null when no cookie has that name, and GetRememberMe turns that absence
 * into an exception.
 */
using System;
using System.Net;
using System.Web;

namespace Kontur.Elba.Mobile.Core.Network
{
    public static class CookieCollectionExtensions
    {
        public const string rememberMeCookieName = "abonent_info";
        public static string GetCookieValueOrNull(this CookieCollection cookies, string name)
        {
            // The name indexer of CookieCollection returns null for an unknown name, so the
            // null-conditional yields null instead of throwing.
            return cookies[name]?.Value;
        }
        
        public static string GetRememberMeOrNull(this CookieCollection cookies)
        {
            return cookies.GetCookieValueOrNull(rememberMeCookieName);
        }
        public static string GetRememberMe(this CookieCollection cookies)
        {
            var rememberMe = cookies.GetCookieValueOrNull(rememberMeCookieName);
            if (rememberMe == null)
                throw new InvalidOperationException("there is no remember me token");
            return rememberMe;
        }
    }
}
