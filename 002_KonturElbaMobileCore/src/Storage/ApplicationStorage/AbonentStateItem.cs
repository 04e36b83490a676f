namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    /// <summary>
    /// Each abonent keeps its own row for a key; lookups filter by AbonentId and Key.
    /// </summary>
    [Table("AbonentState")]
    public class AbonentStateItem : AbonentEntity
    {
        public string Key
        { get; set; }

        public string Value
        { get; set; }
    }
}
