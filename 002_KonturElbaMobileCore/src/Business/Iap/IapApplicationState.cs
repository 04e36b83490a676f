/*
 * Plain mutable record of a completion flag together with an abonent's Guid id and login.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Business.Iap
{
    public class IapApplicationState
    {
        public bool Completed { get; set; }

        public Guid AbonentId { get; set; }

        public string AbonentLogin { get; set; }
    }
}
