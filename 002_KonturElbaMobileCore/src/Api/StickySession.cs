/*
 * Keeps session cookies sticky across requests: Capture copies four cookies from each response,
 * and WriteTo puts them back on the next request. Sessions are stored per remember token from the
 * api context. While no token is known, cookies go to a single fallback session instead, with the
 * cache key removed. Each capture is merged over what is already stored, so a cookie missing from
 * a response keeps its earlier value.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api {
    public class StickySession {
        private const string sessionToken = "sessionToken";
        private const string route = "route";
        private const string elbaRoute = "elbaRoute";
        private const string sessionCacheKey = "elba_c";
        private readonly IApiContext apiContext;

        private readonly ConcurrentDictionary<RememberToken, Session> attachments = 
            new ConcurrentDictionary<RememberToken, Session>();

        /// <summary>
        /// Fallback used whenever the context has no remember token, or no session has been
        /// captured for that token yet.
        /// </summary>
        private Session halfEmptySessionForSms = new Session();

        public StickySession(IApiContext apiContext) {
            this.apiContext = apiContext;
        }

        public void Capture(ElbaHttpResponse response) {
            var rememberToken = apiContext.GetOrDefault();

            var session = GatherSession(response);

            // Without a token the cache key is cleared before merging, so the merge keeps whatever
            // key the fallback already held.
            if (!rememberToken.HasValue)
                session.SessionCacheKey = null;

            if (!rememberToken.HasValue) {
                this.halfEmptySessionForSms = session.MergeWith(this.halfEmptySessionForSms);
                return;
            }

            // The first response for a token is stored as is; later ones are merged over the
            // stored session. For example, stored {token a, route r1} plus a response with only
            // route r2 gives {token a, route r2}.
            this.attachments.AddOrUpdate(rememberToken.Value, session, (key, existing) => session.MergeWith(existing));
        }

        private static Session GatherSession(ElbaHttpResponse response) {
            var routeFromResponse = response.GetCookie(route);
            var sessionTokenFromResponse = response.GetCookie(sessionToken);
            var elbaRouteFromResponse = response.GetCookie(elbaRoute);
            var sessionCacheKeyFromResponse = response.GetCookie(sessionCacheKey);
            // A cache key is kept only when the same response also carries a session token.
            if (sessionTokenFromResponse == null)
                sessionCacheKeyFromResponse = null;
            var session = new Session {
                SessionToken = sessionTokenFromResponse,
                Route = routeFromResponse,
                ElbaRoute = elbaRouteFromResponse,
                SessionCacheKey = sessionCacheKeyFromResponse
            };
            return session;
        }


        public void WriteTo(HttpRequest request) {
            var rememberToken = this.apiContext.GetOrDefault();

            // Falls back to the shared session both when no token is known and when the token has
            // no entry yet. Only non-null cookies are written.
            if (!rememberToken.HasValue || !this.attachments.TryGetValue(rememberToken.Value, out var session))
                session = this.halfEmptySessionForSms;

            if (session.SessionToken != null)
                request.SetCookie(sessionToken, session.SessionToken);

            if (session.Route != null)
                request.SetCookie(route, session.Route);

            if (session.ElbaRoute != null)
                request.SetCookie(elbaRoute, session.ElbaRoute);

            if (session.SessionCacheKey != null)
                request.SetCookie(sessionCacheKey, session.SessionCacheKey);
        }

        private class Session {
            public string SessionToken { get; set; }

            public string Route { get; set; }

            public string ElbaRoute { get; set; }

            public string SessionCacheKey { get; set; }

            /// <summary>
            /// Values of this session win unless NullIfEmpty turns them into null; in that case the
            /// value from other is taken.
            /// </summary>
            public Session MergeWith(Session other) {
                return new Session {
                                       SessionToken = SessionToken.NullIfEmpty() ?? other.SessionToken,
                                       Route = Route.NullIfEmpty() ?? other.Route,
                                       ElbaRoute = ElbaRoute.NullIfEmpty() ?? other.ElbaRoute,
                                       SessionCacheKey = SessionCacheKey.NullIfEmpty() ?? other.SessionCacheKey
                                   };
            }
        }
    }
}
