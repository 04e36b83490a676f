/*
 * Plain data holder pairing a user's Guid with a name string, with no logic or validation of its
 * own.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors
{
    /// <summary>
    /// Автор(пользователь) изменения записи
    /// </summary>
    public class MobileAuthor
    {
        public System.Guid UserId { get; set; }

        public string UserName { get; set; }
    }
}
