/*
 * Request pairing an entity id with a group id that may be null.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Group
{
    public class SaveGroupMappingRequest
    {
        public Guid EntityId { get; set; }
        public Guid? GroupId { get; set; }
    }
}
