using System.Collections.Generic;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;

namespace Kontur.Elba.Mobile.Core.Business
{
    /// <summary>
    /// Gives the autocomplete screen its suggestions for the text typed so far.
    /// </summary>
    public interface IAutocompleteSource<TItem> where TItem : IAutocompleteSourceItem<TItem>
    {
        Task<IEnumerable<TItem>> GetItems(string text);
    }
}
