using System;

namespace Kontur.Elba.Mobile.Core.Synchronization
{
    /// <summary>
    /// A change made offline and queued for the server; a queued command with the same Key is
    /// replaced by a newer one.
    /// </summary>
    public interface ISynchronizationCommand
    {
        string Key { get; }

        Guid OrganizationId { get; set; }
    }
}
