/*
 * Coordinates the signed-in session between the stored context in PersistentAuthenticationContext
 * and the in-memory AmbientAuthenticationContext. Starting, restoring and updating a session all
 * build a new AuthenticationContext and pass it through OpenContext. OpenContext sets the ambient
 * context on the calling thread and again through the UI thread. The organization and
 * remember-token changes copy every other field from the current ambient context, so a session
 * must already be open. ElbaEndpoint calls ChangeRememberMeToken whenever a response brings a new
 * remember-me cookie.
 */
using System;

using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
  public class Session
  {
    private readonly PersistentAuthenticationContext persistentContext;
    private readonly AmbientAuthenticationContext ambientContext;
    private readonly IUiThread uiThread;

    public Session(PersistentAuthenticationContext persistentContext, AmbientAuthenticationContext ambientContext, IUiThread uiThread)
    {
      this.persistentContext = persistentContext;
      this.ambientContext = ambientContext;
      this.uiThread = uiThread;
    }

    /// <summary>
    /// Only checks storage and leaves the ambient context untouched, unlike TryRestore.
    /// </summary>
    public bool CanRestore()
    {
      AuthenticationContext authContext;
      return persistentContext.TryGet(out authContext);
    }

    public bool TryRestore()
    {
      AuthenticationContext authContext;
      if (!persistentContext.TryGet(out authContext))
        return false;
      OpenContext(authContext);
      return true;
    }

    public void ChangerOganizationId(Guid organizationid)
    {
      var auth = ambientContext.Get();
      var updatedAuthContext = new AuthenticationContext(auth.AbonentId, organizationid, auth.UserId, auth.RememberToken, auth.UserType);
      OpenContext(updatedAuthContext);
      persistentContext.Save(updatedAuthContext);
    }

    public void Begin(AuthenticationContext authenticationContext)
    {
      // The context is saved before it is opened.
      persistentContext.Save(authenticationContext);
      OpenContext(authenticationContext);
    }

    public void End()
    {
      // The stored row is removed first, and then the ambient context is cleared on both the
      // calling thread and the UI thread.
      persistentContext.Clear();
      ambientContext.Change(null);
      uiThread.Invoke(() => ambientContext.Change(null));
    }

    /// <summary>
    /// The same change is applied twice: once directly, and once inside uiThread.Invoke.
    /// </summary>
    private void OpenContext(AuthenticationContext authenticationContext)
    {
      ambientContext.Change(authenticationContext);
      uiThread.Invoke(() => ambientContext.Change(authenticationContext));
    }

    public void ChangeRememberMeToken(string newRememberMeToken)
    {
      var auth = ambientContext.Get();
      // An unchanged token returns early, so repeated responses with the same cookie cause no save
      // and no context change.
      if (auth.RememberToken.Value == newRememberMeToken)
        return;
      var updatedAuthContext = new AuthenticationContext(auth.AbonentId, auth.OrganizationId, auth.UserId, new RememberToken(newRememberMeToken), auth.UserType);
      OpenContext(updatedAuthContext);
      persistentContext.Save(updatedAuthContext);
    }
  }
}
