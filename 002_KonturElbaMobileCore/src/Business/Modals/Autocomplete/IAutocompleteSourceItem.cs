namespace Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete
{
    /// <summary>
    /// One suggestion of an autocomplete list: the text it shows and inserts, and whether it closes
    /// the list.
    /// </summary>
    public interface IAutocompleteSourceItem<TItem>
    {
        string GetTextValue();

        bool LastItem { get; set; }
    }
}
