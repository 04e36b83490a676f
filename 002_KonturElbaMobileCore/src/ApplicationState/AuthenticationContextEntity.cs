/*
 * Defines the database row that holds the signed-in user's authentication context, read and
 * written by PersistentAuthenticationContext.
 */
using System;

using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
  [Table("AuthenticationContextEntity")]
  public class AuthenticationContextEntity : Entity, IUpdateTableSchemeWithoutRecreate
  {
    public Guid AbonentId { get; set; }

    public Guid OrganizationId { get; set; }

    public Guid UserId { get; set; }

    /// <summary>
    /// Stored as plain text. On load it is wrapped in RememberToken, whose constructor throws on
    /// null.
    /// </summary>
    public string ApiRememberToken { get; set; }

    public MobileUserType UserType { get; set; }
  }
}
