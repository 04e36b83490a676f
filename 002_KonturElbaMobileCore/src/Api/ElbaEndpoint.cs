/*
 * Sends every mobile API request to one configured host under the PublicInterface/Mobile/ base
 * path. ExecuteAsync stamps client, API-version and application-version headers, adds the active
 * organization and the remember-token cookie, and then runs SendRequest under a retry policy for
 * RetryRequestException. SendRequest applies the sticky session, sends through the transport,
 * stores any refreshed remember-me token in Session, and then turns special headers and status
 * codes into exceptions. Redirects are followed by calling SendRequest again on the same request
 * object. The per-attempt redirect count lives in an AsyncLocal, so it stays separate for each
 * async call.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Api.Exceptions;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Infrastructure;

namespace Kontur.Elba.Mobile.Core.Api
{
  public class ElbaEndpoint : IElbaEndpoint, IHttpRequestExecutor
  {
    /// <summary>
    /// Redirect count of the current attempt. It flows with the async call, so concurrent requests
    /// do not share it. Each retry attempt resets it to 0.
    /// </summary>
    private static readonly AsyncLocal<int> AttemptRedirectCounter = new AsyncLocal<int>();
    private readonly IHttpTransport transport;
    private readonly MobileApiVersion apiVersion;
    private readonly IApiContext apiContext;
    private readonly StickySession stickySessionStorage;
    private readonly ClientType clientType;
    private readonly ILog log;
    private readonly IOrganizationContext organizationContext;
    private readonly Session session;
    private readonly HttpEndpoint httpEndpoint;
    private readonly string applicationVersion;

    public ElbaEndpoint(
      Func<object, IHttpTransport> createTransport, ElbaEndpointSettings settings, MobileApiVersion apiVersion, ClientType clientType,
      IApiContext apiContext, StickySession stickySessionStorage, ILog log, IOrganizationContext organizationContext, IApplicationInfo applicationInfo, Session session)
    {
      httpEndpoint = new HttpEndpoint
      {
        Host = settings.Host,
        Protocol = settings.Protocol,
        Port = settings.Port,
        Base = "PublicInterface/Mobile/"
      };
      // The transport receives an anonymous object holding the endpoint, so it is bound to this
      // host, protocol, port and base path.
      transport = createTransport.Invoke(new { httpEndpoint });
      this.apiVersion = apiVersion;
      this.apiContext = apiContext;
      this.stickySessionStorage = stickySessionStorage;
      this.log = log;
      this.organizationContext = organizationContext;
      this.session = session;
      this.clientType = clientType;
      applicationVersion = applicationInfo.GetVersion();
    }

    public string GetBaseServerUrl()
    {
      return httpEndpoint.GetBaseServerUrl();
    }

    public string GetCurrentServer()
    {
      return httpEndpoint.Host;
    }

    public Task<ElbaHttpResponse> ExecuteAsync(HttpRequest request, CancellationToken cancellationToken)
    {
      var clientType = this.clientType;
      var apiVersion = this.apiVersion;
      // Headers and cookies are set once, before the retry loop, so every retry attempt and every
      // followed redirect reuses them.
      request.SetHeader("X-Client-Type", clientType.ToString())
             .SetHeader("X-Api-Version", apiVersion.ToString())
             .SetHeader("X-Application-Version", applicationVersion);
      // Each ExecuteAsync call starts with a fresh cookie container, so cookies from earlier
      // requests on this endpoint are not carried over.
      request.CookieContainer = new CookieContainer();
      var organizationId = organizationContext.GetOrDefault();
      // A caller that already set ActiveOrganizationId keeps its own value; the ambient
      // organization is only a fallback.
      if (organizationId != null && !request.Headers.ContainsKey("ActiveOrganizationId"))
        request.SetHeader("ActiveOrganizationId", organizationId.Value.ToString());
      var rememberToken = apiContext.GetOrDefault();
      if (rememberToken != null)
        request.SetCookie("abonent_info", rememberToken.Value.Value);
      // Retries happen only on RetryRequestException, with a maximum retry count of 5. Other
      // exceptions pass straight to the caller.
      return Retry.Exception<RetryRequestException>()
                            .WithMaxRetryCount(5)
                            .AsyncAction(() =>
                            {
                              // The counter is reset inside the retried delegate, so every new
                              // attempt gets a fresh budget of redirects.
                              AttemptRedirectCounter.Value = 0;
                              return SendRequest(request, cancellationToken);
                            });
    }

    private async Task<ElbaHttpResponse> SendRequest(HttpRequest request, CancellationToken cancellationToken)
    {
      ElbaHttpResponse response = null;
      try
      {
        // Sticky-session data is written before sending and captured from the response, so later
        // requests are routed to the same server.
        stickySessionStorage.WriteTo(request);
        // The hash pairs each request log line with its response log line when several requests
        // run at the same time.
        var hash = request.GetHashCode();
        log.Info("ROUTE Request: {0} {1}", hash, request.PathAndQuery);
        response = await transport.ExecuteAsync(request, cancellationToken).ConfigureAwait(false);
        stickySessionStorage.Capture(response);
        var rememberMeToken = response.GetCookie("elba_r");
        // The new token is stored before any status check, so it is saved even when this response
        // then raises an exception.
        if (rememberMeToken.IsFilled())
          session.ChangeRememberMeToken(rememberMeToken);
        log.Info("ROUTE Response: {0} {1}", hash, response.StatusCode);
        // Any response that carries this header stops processing here, whatever its status code.
        if (response.ContainsHeader("X-Api-Version-Out-Of-Date"))
          throw new ObsoleteAppVersionException();
        if (response.StatusCode == HttpStatusCode.Found || response.StatusCode == HttpStatusCode.RedirectMethod ||
            response.StatusCode == HttpStatusCode.RedirectKeepVerb || response.StatusCode == HttpStatusCode.TemporaryRedirect)
        {
          AttemptRedirectCounter.Value++;
          // On the fifth redirect in one attempt, the attempt is abandoned with a
          // RetryRequestException, which the retry policy turns into a fresh attempt.
          if (AttemptRedirectCounter.Value == 5)
            throw new RetryRequestException("HttpStatusCode.Redirect");
          // Example: a Location of /PublicInterface/Mobile/Foo/Bar?x=1 loses the base path to give
          // /Foo/Bar?x=1. The query is then cut off and the slashes trimmed, leaving Foo/Bar.
          var newPath = response.GetHeader("Location").EmptyIfNull().Replace(httpEndpoint.Base, "").Replace("file://", "").Split('?')[0].Trim('/');
          log.Info($"ROUTE Redirect [{request.Path}] [{newPath}]");
          // If the new path is empty or equal to the current one, the request is resent unchanged.
          // This still counts against the redirect limit.
          if (newPath.IsFilled() && request.Path != null && newPath != request.Path)
          {
            request.Path = newPath;
            log.Info($"ROUTE Redirect MAKE [{request.Path}] [{request.PathAndQuery}]");
          }
          // The request object is mutated and reused; the redirected call runs inside this same
          // try block.
          return await SendRequest(request, cancellationToken);
        }
        if (response.StatusCode == HttpStatusCode.Forbidden)
          throw new AuthenticationException(request.PathAndQuery);
        // The header value is URL-unescaped and then exposed as text to show the user.
        if (response.ContainsHeader("X-Mobile-Exception"))
          throw new ApiMobileException()
          {
            UserExceptionText = Uri.UnescapeDataString(response.GetHeader("X-Mobile-Exception").EmptyIfNull())
          };
        if (response.ContainsHeader("X-Domain-Exception"))
          throw new ApiDomainException(Uri.UnescapeDataString(response.GetHeader("X-Domain-Exception").EmptyIfNull()));
        if (response.ContainsHeader("X-RetryRequest"))
          throw new RetryRequestException("X-RetryRequest in ElbaEndpoint");
        if (response.StatusCode == HttpStatusCode.Found)
          throw new RetryRequestException("HttpStatusCode.Found in ElbaEndpoint");
        // Reached only when no special header or status applies. Any remaining non-OK status is
        // handled by ThrowIfNotOk.
        return response.ThrowIfNotOk();
      }
      catch (Exception ex)
      {
        log.Info($"ROUTE ERROR [{ex}] [{ex.Message}] [{response}]");
        // The response is disposed only on failure. On success the caller receives it undisposed.
        response?.Dispose();
        throw;
      }
    }
  }
}
