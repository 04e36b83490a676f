/*
 * Wraps the remember-token string; the constructor rejects null, but default(RememberToken) still
 * holds a null Value.
 */
using System;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
  public struct RememberToken
  {
    public readonly string Value;

    public RememberToken(string rememberToken)
    {
      if (rememberToken == null)
        throw new ArgumentNullException("rememberToken");
      Value = rememberToken;
    }
  }
}
