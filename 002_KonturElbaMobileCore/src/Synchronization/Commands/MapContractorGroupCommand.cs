/*
 * Queued command holding the id of a contractor group to map.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class MapContractorGroupCommand : CommandWithId
    {
        public MapContractorGroupCommand(Guid id) : base(id) { }
    }
}
