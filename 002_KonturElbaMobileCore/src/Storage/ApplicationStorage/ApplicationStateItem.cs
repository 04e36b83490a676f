/*
 * Application-wide key and value row with a unique Key. Schema upgrades recreate its table without
 * dropping it first.
 */
namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    [Table("ApplicationState")]
    public class ApplicationStateItem : Entity, IUpdateTableSchemeWithoutRecreate
    {
        [Unique]
        public string Key
        { get; set; }

        public string Value
        { get; set; }
    }
}
