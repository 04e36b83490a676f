using System;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete
{
    /// <summary>
    /// Входные данные для окна автокомплита.
    /// </summary>
    public class AutocompleteViewModelInputData<TItem> where TItem: IAutocompleteSourceItem<TItem>
    {
        /// <summary>
        /// Источник данных.
        /// Если равен null - будет выкинуто исключение.
        /// </summary>
        public IAutocompleteSource<TItem> Source { get; set; }

        /// <summary>
        /// Текущее знаение.
        /// </summary>
        public TItem CurrentValue { get; set; }

        /// <summary>
        /// заголовок окна.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// текст подсказки для пустого поля.
        /// </summary>
        public string Placeholder { get; set; }

        /// <summary>
        /// Нужно ли отображать лоадер.
        /// </summary>
        public bool ShowLoader { get; set; }

        /// <summary>
        /// Только выбор из списка-true.
        /// </summary>
        public bool OnlySelect { get; set; }
        
        /// <summary>
        /// максимальное колличество вводимых символов.
        /// </summary>
        public int MaxTextLength { get; set; }

        /// <summary>
        /// Действие, совершаемое при выборе определенного элемента.
        /// </summary>
        public Func<TItem, IActionResult> SpecialReactionOnSelect {get;set;}

        /// <summary>
        /// Title defaults to empty rather than null. Placeholder and MaxTextLength keep their type
        /// defaults.
        /// </summary>
        public AutocompleteViewModelInputData()
        {
            Title = "";
            OnlySelect = false;
        }
    }
}
