/*
 * Base class for entities owned by a single user, identified by UserId.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public abstract class UserEntity : Entity
    {
        public Guid UserId { get; set; }
    }
}
