/*
 * Carries a mobile session's identifiers and remember token; only OrganizationId may be null.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.AccessControl
{
    public class MobileSession
    {
        public Guid? OrganizationId { get; set; }
        public Guid AbonentId { get; set; }
        public Guid UserId { get; set; }
        public string RememberToken { get; set; }
    }
}
