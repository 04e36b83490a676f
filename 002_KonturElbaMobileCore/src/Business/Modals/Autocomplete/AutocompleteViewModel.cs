/*
 * Holds the state of an autocomplete modal. Init copies the input data, LoadDataAsync fetches the
 * first list for the current value, ChangeFilter reloads the list as the user types, and
 * SelectItem or Save end the screen. Output then packs the typed text, the chosen item and the
 * save request into an AutocompleteResult, which the GoToAutocomplete callback receives. Init must
 * run before LoadDataAsync or ChangeFilter, because both query the source it stores. Concurrent
 * ChangeFilter calls share lastMomentOfTextChange, so only the newest keystroke, after a 500 ms
 * pause, replaces Items.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete
{
    /// <summary>
    /// Результат автокомплита. NeedSave = true если пользователь нажал на кнопку 'сохранить'.
    /// </summary>
    public class AutocompleteResult<TItem> where TItem : IAutocompleteSourceItem<TItem>
    {
        /// <summary>
        /// True- если нужно сохранение результата.
        /// </summary>
        public bool NeedSave { get; private set; }

        /// <summary>
        /// Текст.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Выбранное значение.
        /// </summary>
        public TItem SelectedValue { get; private set; }

        public AutocompleteResult(bool needSave, string text, TItem selectedValue)
        {
            Text = text;
            NeedSave = needSave;
            SelectedValue = selectedValue;
        }
    }

    /// <summary>
    /// Модель Окна 'Автокомплит'.
    /// </summary>
    public class AutocompleteViewModel<TItem> : ElbaViewModel, IModalPage, IAsynchronousModel, IInitableModel<AutocompleteViewModelInputData<TItem>> where TItem : IAutocompleteSourceItem<TItem>
    {
        /// <summary>
        /// Guards the write of lastMomentOfTextChange in ChangeFilter.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Moment of the latest ChangeFilter call; an older call that finds a later value here
        /// gives up without touching Items.
        /// </summary>
        private DateTime lastMomentOfTextChange;
        private string title;

        public override string Title => title;

        public AutocompleteViewModel()
        {
        }
        
        /// <summary>
        /// Возможно ли закрыть окно с сохранением выбора пользователя
        /// </summary>
        public bool CanSave { get; private set; }

        public TItem[] Items { get; private set; }

        public bool HaveItems { get; private set; }

        /// <summary>
        /// Окно полностью прогружено.
        /// </summary>
        public bool IsReadyShowItems => !ProgressIsVisible && HaveItems;

        /// <summary>
        /// Источник данных.
        /// </summary>
        private IAutocompleteSource<TItem> source { get; set; }

        private bool NeedSave { get; set; }
        
        /// <summary>
        /// Throws when input.Source is null. With OnlySelect set, the save button is hidden and
        /// CanSave stays false until an item is picked through SelectItem.
        /// </summary>
        public void Init(AutocompleteViewModelInputData<TItem> input)
        {
            source = input.Source ?? throw new Exception("Autocomplete source is null!");
            SelectedItem = input.CurrentValue;
            SelectedItemName = input.CurrentValue.GetTextValue();
            OnlySelect = input.OnlySelect;
            Placeholder = input.Placeholder;
            showLoader = input.ShowLoader;
            SpecialReactionOnSelect = input.SpecialReactionOnSelect;
            NeedSave = false;
            CanSave = !input.OnlySelect;
            SaveVisible = !input.OnlySelect;
            title = input.Title;
            MaxTextLength = input.MaxTextLength;
        }

        /// <summary>
        /// Стоит ли показывать лоадер(пока загружаем из netDB).
        /// </summary>
        private bool showLoader { get; set; }
        /// <summary>
        /// false - бизнес данные (список заголовков) записан в listview - можно убрать лоадер.
        /// </summary>
        private bool loadingInProgress { get; set; }

        /// <summary>
        /// Необходимо ли отображать лоадер.
        /// </summary>
        public bool ProgressIsVisible => showLoader && loadingInProgress;

        private TItem SelectedItem { get; set; }
        private TItem SelectedItemForSaveForced { get; set; }

        private bool NeedSaveForcedItem { get; set; }

        /// <summary>
        /// Setter receives typed text. Any edit resets SelectedItem to default, so typed text no
        /// longer counts as a chosen item until SelectItem runs again.
        /// </summary>
        public string ItemName
        {
            get
            {
                return SelectedItemName;
            }
            set
            {
                SelectedItemName = value;
                SelectedItem = default(TItem);
            }
        }

        public string Placeholder { get; private set; }

        public bool SaveVisible { get; private set; }

        private bool OnlySelect { get; set; }

        private string SelectedItemName { get; set; }

        /// <summary>
        /// Queries the source with the selected item's text, or an empty string when nothing is
        /// selected. While the query runs, loadingInProgress is true, so ProgressIsVisible shows
        /// the loader only if ShowLoader was requested.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            loadingInProgress = true;
            var itemsTemp = await source.GetItems(SelectedItem == null ? 
                            "" :
                            SelectedItem.GetTextValue().EmptyIfNull());
            Items = itemsTemp.ToArray();
            HaveItems = Items.Any();
            // Null on an empty list, in which case no item is flagged as last.
            var lastItem = Items.LastOrDefault();
            if(lastItem != null)
            {
                lastItem.LastItem = true;
            }
            loadingInProgress = false;
            return new NoActionResult();
        }

        public bool Filtered { get; private set; }

        /// <summary>
        /// Keeps the picked item in SelectedItemForSaveForced as well, and NeedSaveForcedItem makes
        /// Output prefer that copy even if ItemName's setter later resets SelectedItem. It then
        /// finishes through Save.
        /// </summary>
        public IActionResult SelectItem(TItem newValue)
        {
            NeedSaveForcedItem = true;
            SelectedItemForSaveForced = newValue;
            SelectedItem = newValue;
            SelectedItemName = SelectedItem.GetTextValue();
            CanSave = true;
            return Save();
        }

        /// <summary>
        /// Sets NeedSave so Output reports a save. When SpecialReactionOnSelect is given, its
        /// result replaces the default close and receives SelectedItem, which is default if the
        /// user only typed text.
        /// </summary>
        public IActionResult Save()
        {
            NeedSave = true;
            if (SpecialReactionOnSelect != null)
                return SpecialReactionOnSelect(SelectedItem);
            else
                return new CloseScreenActionResult();
        }

        /// <summary>
        /// Text is the typed or picked name. The value is the forced item when SelectItem ran,
        /// otherwise SelectedItem, which is default after free typing.
        /// </summary>
        public object Output()
        {
            return new AutocompleteResult<TItem>(NeedSave, SelectedItemName, 
                NeedSaveForcedItem ? SelectedItemForSaveForced : SelectedItem);
        }

        public int MaxTextLength { get; private set; }

        /// <summary>
        /// Для задержки запросов при печати.
        /// </summary>
        /// <returns></returns>
        public async Task<IActionResult> ChangeFilter()
        {
            // Example: keystrokes at 0 and 300 ms. The first call wakes at 500 ms, finds 300 > 0
            // and returns without querying; the second call wakes at 800 ms and loads the list.
            var pressTime = DateTimeHelpers.Now;
            lock (lockObject)
            {
                lastMomentOfTextChange = pressTime;
            }
            await Task.Delay(500);
            if (lastMomentOfTextChange > pressTime)
            {
                return new NoActionResult();
            }
            loadingInProgress = true;
            try
            {
                var newItems = (await source.GetItems(SelectedItemName)).ToArray();
                // A keystroke that arrived during the query makes these results stale, so they are
                // dropped and the newer call fills Items.
                if (lastMomentOfTextChange > pressTime)
                {
                    return new NoActionResult();
                }
                Items = newItems;
                HaveItems = Items.Any();
                var lastItem = Items.LastOrDefault();
                if (lastItem != null)
                {
                    lastItem.LastItem = true;
                }
                // With OnlySelect, the new text no longer matches a picked item, so saving stays
                // off until SelectItem is called.
                if (this.OnlySelect)
                {
                    CanSave = false;
                }
                return new NoActionResult();
            }
            finally
            {
                // Runs on every exit, including the early stale return and a failing query, so the
                // loader never stays on. Filtered follows whether the current text is filled.
                loadingInProgress = false;
                this.Filtered = SelectedItemName.IsFilled();
            }
        }

        /// <summary>
        /// Set by Init from the input data, and also settable directly on the model.
        /// </summary>
        public Func<TItem, IActionResult> SpecialReactionOnSelect { get; set; }
    }
}
