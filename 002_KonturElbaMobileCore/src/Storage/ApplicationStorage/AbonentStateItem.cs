namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    /// <summary>
    /// Key is unique across the whole table, not per abonent, even though lookups filter by
    /// AbonentId.
    /// </summary>
    [Table("AbonentState")]
    public class AbonentStateItem : AbonentEntity
    {
        [Unique]
        public string Key
        { get; set; }

        public string Value
        { get; set; }
    }
}
