/*
 * Maps two versions of the per-organization key/value row, to tables OrganizationState and
 * OrganizationStateNew. Only the older type marks Key as [Unique]. The storage that uses the newer
 * type removes duplicate keys when it finds them.
 */
using Kontur.Elba.Mobile.Core.Properties;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    [Table(name: "OrganizationState")]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class OrganizationStateItemOld : OrganizationEntity, IUpdateTableSchemeWithoutRecreate
    {
        [Unique]
        public string Key { get; set; }

        public string Value { get; set; }
    }

    [Table(name: "OrganizationStateNew")]
    public class OrganizationStateItem : OrganizationEntity, IUpdateTableSchemeWithoutRecreate
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
