/*
 * Stores at most one authentication context as a single database row and converts between that row
 * and AuthenticationContext. Each public operation first calls recover(). If more than one row
 * exists, recover deletes them all, so SingleOrDefault never meets duplicates. Duplicate rows
 * therefore end up as a signed-out state rather than an error.
 */
using System.Linq;

using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

using SimpleContainer;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
  public class PersistentAuthenticationContext
  {
    private readonly IDatabase database;

    public PersistentAuthenticationContext(IDatabase database)
    {
      this.database = database;
    }

    /// <summary>
    /// Returns false when the container yields no instance, as well as when no context is stored.
    /// </summary>
    public static bool IsAuthenticated(IContainer container)
    {
      return container.Get<PersistentAuthenticationContext>()?.IsAuthenticated() ?? false;
    }

    public bool IsAuthenticated()
    {
      AuthenticationContext context;
      return TryGet(out context);
    }

    public bool TryGet(out AuthenticationContext context)
    {
      recover();
      context = null;
      // At this point at most one row remains, because recover() has just run.
      var authenticationContextEntity = database.Select<AuthenticationContextEntity>().SingleOrDefault();
      if (authenticationContextEntity == null)
        return false;
      context = new AuthenticationContext(
        authenticationContextEntity.AbonentId, 
        authenticationContextEntity.OrganizationId,
        authenticationContextEntity.UserId, 
        new RememberToken(authenticationContextEntity.ApiRememberToken),
        authenticationContextEntity.UserType);
      return true;
    }

    public void Save(AuthenticationContext context)
    {
      recover();
      var existingContextEntity = database.Select<AuthenticationContextEntity>().SingleOrDefault();
      // Updates the existing row in place when there is one, or else creates a new row, so Save
      // never adds a second row.
      var entity = existingContextEntity ?? new AuthenticationContextEntity();
      entity.AbonentId = context.AbonentId;
      entity.OrganizationId = context.OrganizationId;
      entity.ApiRememberToken = context.RememberToken.Value;
      entity.UserId = context.UserId;
      entity.UserType = context.UserType;
      database.Save(entity);
    }

    public void Clear()
    {
      recover();
      var existingContextEntity = database.Select<AuthenticationContextEntity>().SingleOrDefault();
      if (existingContextEntity != null)
        database.Delete(existingContextEntity);
    }

    private void recover()
    {
      // Two or more rows mean the stored state is ambiguous, so all of them are deleted rather
      // than choosing one.
      if (database.Select<AuthenticationContextEntity>().Count() > 1)
      {
        foreach (var authenticationContextEntity in database.Select<AuthenticationContextEntity>().ToArray())
          database.Delete(authenticationContextEntity);
      }
    }
  }
}
