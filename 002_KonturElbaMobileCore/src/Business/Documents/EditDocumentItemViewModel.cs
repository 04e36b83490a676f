/*
 * Edits one document line item: Init copies the incoming item, or creates a new one, into
 * DocumentItem, fills the private sum, price, quantity and discount fields, and raises warnings
 * for fields that recognition marked as controversial. Setting Quantity, Price or Discount, or
 * changing NDS, recomputes sum from the other values, while setting Sum works backwards to a
 * price. Name and unit autocomplete lists load in the background at Init and are refreshed by a
 * debounced ChangeFilter that drops entries hidden in this session. Save validates, writes the
 * working fields back into DocumentItem and closes, and Delete closes with NeedDelete set. Init
 * must run before other members, since DocumentItem stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Helpers.Reflection;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    [ViewModelApiRestrictions(RestrictionType.Documents)]
    public class EditDocumentItemViewModel : ElbaViewModel, IModalPage, IInitableModel<EditDocumentItemViewModelInputData>,
        IDefineValidation
    {
        private readonly FactureNameAutocompleteSource factureNameAutocompleteSource;
        private readonly UnitsNameAutocompleteSource unitsNameAutocompleteSource;
        private readonly IGoToComboboxHelper comboboxHelper;
        /// <summary>
        /// Null when no date was passed in; ShowNds20 is then true, and the NDS combobox builds its
        /// list from this value.
        /// </summary>
        private DateTime? DocumentDate;
        private readonly IDialogs dialogs;

        /// <summary>
        /// FactureName and FactureUnits share the underlying values of Name and Unit, so the switch
        /// cases on Name and Unit also handle them.
        /// </summary>
        public enum FieldType
        {
            Name,
            Unit,
            FactureName = Name,
            FactureUnits = Unit,
        }


        /// <summary>
        /// Time of the latest ChangeFilter call; each call compares it with its own press time so
        /// only the newest query publishes results.
        /// </summary>
        private DateTime lastMomentOfTextChange;

        public override string Title => "";

        private bool WithRnpt { get; set; }

        /// <summary>
        /// True only when the input allowed RNPT and the product type is Material; Save clears Rnpt
        /// and the validation rules skip RNPT checks otherwise.
        /// </summary>
        public bool ShowRnpt
        {
            get
            {
                if (WithRnpt)
                    return ProductType == MobileProductType.Material;
                return false;
            }
        }

        private readonly object lockObject = new object();
        /// <summary>
        /// Entries hidden in this session; ChangeFilter drops them by Name so they disappear even
        /// if a source still returns them.
        /// </summary>
        private readonly List<FactureNameAutocompleteItem> deletedNames = new List<FactureNameAutocompleteItem>();
        private readonly List<UnitsNameAutocompleteItem> deletedUnits = new List<UnitsNameAutocompleteItem>();

        public EditDocumentItemViewModel(
            FactureNameAutocompleteSource factureNameAutocompleteSource,
            UnitsNameAutocompleteSource unitsNameAutocompleteSource,
            IGoToComboboxHelper comboboxHelper,
            IDialogs dialogs)
        {
            this.factureNameAutocompleteSource = factureNameAutocompleteSource;
            this.unitsNameAutocompleteSource = unitsNameAutocompleteSource;
            this.comboboxHelper = comboboxHelper;
            this.dialogs = dialogs;
        }

        /// <summary>
        /// True when any field warning text is filled or the duplicate flag is set; Init uses it to
        /// decide whether to set RecognitionErrorsText.
        /// </summary>
        public bool ShowRecognitionErrors
            => QuantityWarningText.IsFilled() || PriceWarningText.IsFilled()
               || SumWarningText.IsFilled() || NameWarningText.IsFilled() ||
               UnitsWarningText.IsFilled() || DiscountWarningText.IsFilled()
               || ProductTypeWarning.IsFilled() || DuplicateWarning;

        public string RecognitionErrorsText { get; set; }

        private MobileProductType? ProductType { get; set; }
        public string ProductTypeText => ProductType.HasValue
            ? ProductType.Value.GetDescription()
            : "";

        public bool ShowProductType { get; set; }

        public string Rnpt
        {
            get => DocumentItem.Rnpt;
            set => DocumentItem.Rnpt = value;
        }

        /// <summary>
        /// Sum goes through GetMaxSum and then drives price backwards through AfterSumSet, unlike
        /// the other numeric setters, which recompute sum.
        /// </summary>
        public decimal? Sum
        {
            get => sum;
            set
            {
                sum = value.GetMaxSum();
                AfterSumSet();
            }
        }

        public decimal? Discount
        {
            get => discount;
            set
            {
                discount = value;

                if (price == null)    // Смотем, чтобы на этом этапе всегда была какая-то цена, иначе мы её из 0 начнём считать
                    price = null;
                else if (price.NullOrZero())
                    price = 0;

                // Recomputing sum here also refreshes DiscountSum and clears the numeric warnings.
                RecalcSum();
            }
        }

        public decimal? Quantity
        {
            get => quantity;
            set
            {
                quantity = value;
                RecalcSum();
            }
        }

        public decimal? Price
        {
            get => price;
            set
            {
                price = value;
                RecalcSum();
            }
        }

        /// <summary>
        /// In a document without NDS any chosen rate is stored as WithoutNds; the setter does not
        /// recompute sum, so callers follow it with RecalcSum.
        /// </summary>
        public MobileNdsRate Nds
        {
            get => DocumentItem.NdsRate;
            set => DocumentItem.NdsRate = IsDocumentWithNds ? value : MobileNdsRate.WithoutNds;
        }

        /// <summary>
        /// The name is trimmed before storing, and editing it clears the recognition warning for
        /// the name.
        /// </summary>
        public string ProductName
        {
            get => DocumentItem.ProductName;
            set
            {
                DocumentItem.ProductName = value.TrimSafe();
                NameWarningText = null;
            }
        }

        public string UnitName
        {
            get => DocumentItem.UnitName;
            set
            {
                DocumentItem.UnitName = value.TrimSafe();
                UnitsWarningText = null;
            }
        }

        /// <summary>
        /// Debounced search: e.g. keystrokes at 0 ms and 200 ms; the first call wakes at 500 ms,
        /// sees the newer timestamp and returns without querying, and only the second call fetches
        /// and publishes.
        /// </summary>
        public async Task<IActionResult> ChangeFilter(FieldType field, string filter)
        {
            var pressTime = DateTimeHelpers.Now;
            lock (lockObject)
            {
                lastMomentOfTextChange = pressTime;
            }

            await Task.Delay(500);

            if (lastMomentOfTextChange > pressTime)
                return new NoActionResult();

            switch (field)
            {
                case FieldType.Name:
                    var namesRaw = (await factureNameAutocompleteSource.GetItems(filter)).ToArray();
                    // Checked again after the fetch so that a slow older response cannot overwrite
                    // the results of a newer query.
                    if (lastMomentOfTextChange > pressTime)
                        return new NoActionResult();

                    FactureNameItems = namesRaw
                        .Where(x => deletedNames.All(y => y.Name != x.Name))
                        .ToArray();

                    // The final remaining entry is flagged LastItem for the view.
                    var fakeName = FactureNameItems.LastOrDefault();
                    if (fakeName != null)
                        fakeName.LastItem = true;
                    break;
                case FieldType.Unit:
                    var unitsRaw = (await unitsNameAutocompleteSource.GetItems(filter)).ToArray();
                    if (lastMomentOfTextChange > pressTime)
                        return new NoActionResult();

                    FactureUnits = unitsRaw.Where(x => deletedUnits.All(y => y.Name != x.Name)).ToArray();

                    var fakeUnit = FactureUnits.LastOrDefault();
                    if (fakeUnit != null)
                        fakeUnit.LastItem = true;
                    break;
            }

            return new NoActionResult();
        }

        /// <summary>
        /// Unlike ChangeFilter, this does not filter out hidden entries and it sets the Has flags,
        /// which ChangeFilter never updates.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(string preFilterName = "", string preFilterUnit = "")
        {
            var names = await factureNameAutocompleteSource.GetItems(preFilterName);
            FactureNameItems = names.ToArray();
            HasFactureNameItems = FactureNameItems.Any();

            var units = await unitsNameAutocompleteSource.GetItems(preFilterUnit);
            FactureUnits = units.ToArray();
            HasFactureUnits = FactureUnits.Any();

            return new NoActionResult();
        }
        
        /// <summary>
        /// Picking a name copies the name and price, the unit when the entry has one, and the
        /// product type; the Price setter recomputes sum. If a unit entry is also passed, its name
        /// wins for UnitName.
        /// </summary>
        public IActionResult SelectItem(FactureNameAutocompleteItem factureName = null,
            UnitsNameAutocompleteItem factureUnit = null)
        {
            if (factureName != null)
            {
                ProductName = factureName.Name;
                if (factureName.UnitName != null)
                    UnitName = factureName.UnitName;
                Price = factureName.Price;
                ProductType = factureName.ProductType;
            }
            
            if (factureUnit != null)
            {
                UnitName = factureUnit.Name;
            }

            return new NoActionResult();
        }

        /// <summary>
        /// Asks for confirmation first; the item is hidden only when the main button is pressed,
        /// and on iOS the alert is shown as a menu.
        /// </summary>
        public async Task HideItem(FieldType field, string nameItem)
        {
            await dialogs
                .NewAlert()
                .SetTitle("Удалить \"" + nameItem + "\"?")
                .SetMainButton(new ButtonForAlert("Удалить", async () =>
                {
                    switch (field)
                    {
                        case FieldType.Name:
                            // Recorded locally so the next ChangeFilter drops it right away, then
                            // the source is told to hide it as well.
                            deletedNames.Add(FactureNameItems.SingleOrDefault(x => x.Name == nameItem));
                            await factureNameAutocompleteSource.HideItem(nameItem);
                            break;
                        case FieldType.Unit:
                            deletedUnits.Add(FactureUnits.SingleOrDefault(x => x.Name == nameItem));
                            await unitsNameAutocompleteSource.HideItem(nameItem);
                            break;
                    }
                }))
                .SetHideButton(new ButtonForAlert("Отмена"))
                .AsMenuWhenIos()
                .ShowAsync();
        }

        /// <summary>
        /// A 100 percent discount; at or above it, no price can be derived, because dividing by 100
        /// minus the discount would give zero or a negative value.
        /// </summary>
        private const decimal FullAnswer = 100.00m;

        /// <summary>
        /// Derives price from the entered sum. Example: sum 960, discount 20, quantity 2, price
        /// without NDS and a rate that maps to 0.2: 960 * 100 / 80 = 1200, then 1200 * 100 / 120 =
        /// 1000, then 1000 / 2 = 500.
        /// </summary>
        private void AfterSumSet()
        {
            // An empty or zero sum clears the price and returns before DiscountSum or the warnings
            // are touched.
            if (sum.NullOrZero())
            {
                price = null;
                return;
            }

            if (discount >= FullAnswer)
                return;

            var discountLocal = discount ?? 0;
            var sumLocal = sum ?? 0;
            // A missing quantity counts as 1, while an explicit zero quantity leaves the price
            // unchanged, since dividing by it would fail.
            var quantityLocal = quantity ?? 1m;

            if (quantityLocal == 0)
                return;

            var sumWithDiscount = discountLocal > 0
                ? sumLocal * 100 / (100 - discountLocal)
                : sumLocal;

            var ndsRate = NdsHelpers.NdsRate.GetOrDefault(Nds) * 100;
            var sumWithoutNds = sumWithDiscount * 100 / (100 + ndsRate);

            // When prices include NDS, only the discount is removed; otherwise NDS is stripped as
            // well.
            var sumFromCalc = isPriceWithNds ? sumWithDiscount : sumWithoutNds;

            price = (sumFromCalc / quantityLocal).RoundWithLongCopeks();

            // sum itself is not recomputed, so the entered value stays as typed while DiscountSum
            // follows the new price.
            RecalcDiscount();
            ClearWarnings();
        }

        /// <summary>
        /// Comes from the input data and tells both CalcSum and AfterSumSet whether the unit price
        /// includes NDS.
        /// </summary>
        private bool isPriceWithNds { get; set; }

        private void RecalcSum()
        {
            sum = DocumentExtensions.CalcSum(Nds, IsDocumentWithNds, isPriceWithNds, price, quantity, discount);
            RecalcDiscount();
            ClearWarnings();
        }

        private void ClearWarnings()
        {
            QuantityWarningText =
                PriceWarningText =
                    SumWarningText =
                        DiscountWarningText = null;
        }

        /// <summary>
        /// DiscountSum is the sum at zero discount minus the actual sum, e.g. 1200 - 960 = 240; it
        /// becomes 0 when either sum is null.
        /// </summary>
        private void RecalcDiscount()
        {
            var sumWithoutDiscount = DocumentExtensions.CalcSum(Nds, IsDocumentWithNds, isPriceWithNds, price, quantity, 0);

            if (sumWithoutDiscount != null && sum != null)
                DiscountSum = (sumWithoutDiscount.Value - sum.Value).RoundWithCopeks();
            else
                DiscountSum = 0;
        }

        public decimal? NdsSum => NdsHelpers.GetNdsPart(sum, DocumentItem.NdsRate);

        private decimal? sum { get; set; }

        private decimal? price { get; set; }

        private decimal? quantity { get; set; }

        private decimal? discount { get; set; }

        /// <summary>
        /// With no document date the rate is always offered; otherwise only from
        /// NdsHelpers.Nds20Date onward.
        /// </summary>
        public bool ShowNds20 => DocumentDate == null || DocumentDate >= NdsHelpers.Nds20Date;

        public bool Complete { get; set; }
        public bool NeedDelete { get; set; }

        public bool ShowDiscountInput { get; private set; }
        /// <summary>
        /// The discount label appears only for a positive discount, and only where the discount
        /// input is shown, which Init limits to documents that are not incoming.
        /// </summary>
        public bool ShowDiscountLabel => (Discount ?? 0) > 0 && ShowDiscountInput;
        public DocumentItem DocumentItem { get; private set; }
        public bool IsNew { get; private set; }
        public bool IsDocumentWithNds { get; private set; }
        public bool ShowNdsLabel =>
            IsDocumentWithNds && Nds != MobileNdsRate.WithoutNds && Nds != MobileNdsRate._1_more;
        public decimal? DiscountSum { get; private set; }
        public string QuantityWarningText { get; set; }
        public string PriceWarningText { get; set; }
        public string SumWarningText { get; set; }
        public string NameWarningText { get; set; }
        public string UnitsWarningText { get; set; }
        public string DiscountWarningText { get; set; }
        public string ProductTypeWarning { get; set; }
        public bool DuplicateWarning { get; set; }
        public FactureNameAutocompleteItem[] FactureNameItems { get; set; }
        public bool HasFactureNameItems { get; set; }
        public UnitsNameAutocompleteItem[] FactureUnits { get; set; }
        public bool HasFactureUnits { get; set; }

        /// <summary>
        /// All warnings are reset first, so warnings from an earlier Init do not carry over into
        /// this item.
        /// </summary>
        public void Init(EditDocumentItemViewModelInputData editDocumentItemViewModelInputData)
        {
            QuantityWarningText = null;
            PriceWarningText = null;
            SumWarningText = null;
            NameWarningText = null;
            UnitsWarningText = null;
            DiscountWarningText = null;
            ProductTypeWarning = null;
            DuplicateWarning = false;
           
            ShowProductType = editDocumentItemViewModelInputData.ShowProductType;
            ProductType = editDocumentItemViewModelInputData.Item?.ProductType;
            // When the type selector is shown and the item has no type, it defaults to Product.
            if (ProductType == null && ShowProductType)
                ProductType = MobileProductType.Product;
                
            DocumentDate = editDocumentItemViewModelInputData.DocumentDate;

            IsDocumentWithNds = editDocumentItemViewModelInputData.IsDocumentWithNds;
            WithRnpt = editDocumentItemViewModelInputData.WithRnpt;

            if (editDocumentItemViewModelInputData.Item != null)
            {
                // The clone is what gets edited, and callers read it back through Output after the
                // screen closes.
                DocumentItem = editDocumentItemViewModelInputData.Item.Clone();
            }
            else
            {
                // A new item gets a fresh Id and creation time; the NDS rate comes from the input
                // only when one is given.
                DocumentItem = new DocumentItem
                {
                    Id = Guid.NewGuid(),
                    Created = DateTimeHelpers.Now,
                };

                if (editDocumentItemViewModelInputData.NdsRate != null)
                {
                    DocumentItem.NdsRate = editDocumentItemViewModelInputData.NdsRate.Value;
                }
            }

            IsNew = editDocumentItemViewModelInputData.Item == null;
            Complete = false;
            NeedDelete = false;
            sum = DocumentItem.Sum;
            // A zero price or quantity is loaded as null so the field shows empty; Save writes
            // null back as price 0 and quantity 1.
            price = DocumentItem.Price != 0 ? DocumentItem.Price : (decimal?)null;
            quantity = DocumentItem.Quantity != 0 ? DocumentItem.Quantity : (decimal?)null;
            discount = DocumentItem.Discount;
            isPriceWithNds = editDocumentItemViewModelInputData.IsPriceWithNds;
            ShowDiscountInput = !editDocumentItemViewModelInputData.IsIncoming;
            // The source gets the direction both as the IsIncoming property and through
            // SetIsOutcoming with the opposite value.
            factureNameAutocompleteSource.IsIncoming = editDocumentItemViewModelInputData.IsIncoming;
            factureNameAutocompleteSource.SetIsOutcoming(!editDocumentItemViewModelInputData.IsIncoming);

            // ControversialValues lists the DocumentItem property names that recognition was
            // unsure of; the message depends on whether a value was found.
            if (editDocumentItemViewModelInputData.ControversialValues.Contains(nameof(DocumentItem.Quantity)))
                QuantityWarningText = quantity != null ? "Проверьте количество" : "Не распознано";
            if (editDocumentItemViewModelInputData.ControversialValues.Contains(nameof(DocumentItem.Price)))
                PriceWarningText = price != null ? "Ждёт проверки" : "Не распознано";
            if (editDocumentItemViewModelInputData.ControversialValues.Contains(nameof(DocumentItem.Sum)))
                SumWarningText = sum != null ? "Ждёт проверки" : "Не распознано";
            if (editDocumentItemViewModelInputData.ControversialValues.Contains(nameof(DocumentItem.ProductName)))
                NameWarningText = ProductName.IsFilled() ? "Ждёт проверки" : "Не распознано";
            if (editDocumentItemViewModelInputData.ControversialValues.Contains(nameof(DocumentItem.UnitName)))
                UnitsWarningText = DocumentItem.UnitName.IsFilled() ? "Ждёт проверки" : "Не распознано";
            if (editDocumentItemViewModelInputData.ControversialValues.Contains(nameof(DocumentItem.Discount)))
                DiscountWarningText = discount != null ? "Ждёт проверки" : "Не распознано";
            if (editDocumentItemViewModelInputData.ControversialValues.Contains(
                nameof(DocumentItem.DuplicatedNumber)))
                DuplicateWarning = true;
            if (editDocumentItemViewModelInputData.ControversialValues.Contains(
                nameof(DocumentItem.ProductType)))
                ProductTypeWarning = "Ждёт проверки";

            // The duplicate-number message takes precedence over the generic prompt when both
            // apply.
            if (ShowRecognitionErrors)
                RecognitionErrorsText = DuplicateWarning
                    ? "При распознавании встретились позиции с одинаковыми номерами. Проверьте, что эта позиция есть в загруженном документе"
                    : "Проверьте подсвеченные поля";
            
            // Sets the initial DiscountSum from the loaded values without recomputing the stored
            // sum.
            RecalcDiscount();

            // Started without awaiting, so Init returns before the autocomplete lists arrive; the
            // current name and unit serve as the first filters.
            Task.Run(async () => await LoadDataAsync(ProductName, UnitName));
        }

        /// <summary>
        /// Validation from Define runs before anything is written back to DocumentItem.
        /// </summary>
        public CloseScreenActionResult Save()
        {
            validation.AssertValidation();

            // Rounding the discount goes through the Discount setter and recomputes sum, so the
            // stored sum matches the stored discount.
            ClearDiscount();

            Complete = true;
            NeedDelete = false;
            // The sum is stored to 2 decimals and the price to 7; a missing price becomes 0 and a
            // missing quantity becomes 1.
            DocumentItem.Sum = sum == null ? (decimal?)null : Math.Round(sum.Value, 2);
            DocumentItem.Price = price == null ? 0 : Math.Round(price.Value, 7);
            DocumentItem.Quantity = quantity ?? 1;
            DocumentItem.Discount = discount;
            DocumentItem.ProductType = ProductType;
            // RNPT is kept only when it is shown, e.g. it is dropped after switching the type away
            // from Material.
            if (!ShowRnpt) DocumentItem.Rnpt = null;
            return Close();
        }
        
        public object Output() => this;

        public IActionResult ChangeNds(MobileNdsRate mobileNdsRate)
        {
            Nds = mobileNdsRate;
            RecalcSum();
            return new NoActionResult();
        }

        /// <summary>
        /// Offers only Material and Product; a cancelled or unchanged choice leaves the state
        /// alone, and a real change clears the type warning and can switch ShowRnpt.
        /// </summary>
        public async Task<IActionResult> ChangeProductType()
        {
            var inputData = new ComboboxViewModelInputData<MobileProductType?>
            {
                Title = "Тип",
                Items = new MobileProductType?[]
                {
                    MobileProductType.Material,
                    MobileProductType.Product,
                }.WrapToComboboxDataWrapDictionary(ProductType)
            };
            
            return await comboboxHelper.GoToCombobox(
                inputData,
                data =>
                {
                    if (!data.NeedSave)
                        return;

                    if (ProductType == data.SelectedValue)
                        return;
                    ProductType = data.SelectedValue;
                    ProductTypeWarning = null;
                });
        }
        
        /// <summary>
        /// The list of rates depends on the document date; a new rate goes through the Nds setter
        /// and then recomputes sum.
        /// </summary>
        public async Task<IActionResult> ChangeNds()
        {
            var inputData = new ComboboxViewModelInputData<MobileNdsRate>
            {
                Title = "НДС",
                Items = NdsHelpers.GetListByDocumentDate(DocumentDate).WrapToComboboxDataWrapDictionary(Nds)
            };

            return await comboboxHelper.GoToCombobox(
                inputData,
                data =>
                {
                    if (!data.NeedSave)
                        return;

                    if (Nds == data.SelectedValue)
                        return;
                    Nds = data.SelectedValue;
                    RecalcSum();
                });
        }

        /// <summary>
        /// Closing with NeedDelete set and Complete cleared tells the caller to remove the item
        /// instead of saving it.
        /// </summary>
        public IActionResult Delete()
        {
            Complete = false;
            NeedDelete = true;
            return Close();
        }

        /// <summary>
        /// Rounds a positive discount to copecks rather than removing it, and the setter then
        /// recomputes sum.
        /// </summary>
        public IActionResult ClearDiscount()
        {
            if (Discount != null && Discount > 0)
                Discount = Discount.Value.RoundWithCopeks();
            return new NoActionResult();
        }

        public void Define(ValidationRules validationRules)
        {
            // A null sum passes, and any value up to 99 999 999 999.99 is accepted.
            validationRules.Add(() => Sum, d => d == null || d.Value <= 99999999999.99m
                ? ValidationResult.Success()
                : ValidationResult.Error("Сумма может иметь максимальное значение\n99 999 999 999.99"));

            // Checked only when RNPT is shown and filled; lengths from 13 to 29 characters pass.
            validationRules.Add(() => Rnpt, rnpt => rnpt.IsEmpty() || !ShowRnpt
                ? ValidationResult.Success()
                : rnpt.Length < 13 ? ValidationResult.Error("РНПТ должен быть длиннее 12 символов") :
                rnpt.Length > 29 ? ValidationResult.Error("РНПТ не должен превышать 29 символов") :
                ValidationResult.Success());

            // Quantity and price below or equal to zero are rejected only when RNPT is shown and
            // filled; a null value always passes.
            validationRules.Add(() => Quantity, value =>
            {
                if (!value.HasValue)
                    return ValidationResult.Success();

                return value <= 0 && ShowRnpt && Rnpt.IsFilled()
                    ? ValidationResult.Error("Укажите количество")
                    : ValidationResult.Success();
            });

            validationRules.Add(() => Price, value =>
            {
                if (!value.HasValue)
                    return ValidationResult.Success();

                return value <= 0 && ShowRnpt && Rnpt.IsFilled()
                    ? ValidationResult.Error("Укажите цену за единицу")
                    : ValidationResult.Success();
            });
        }
    }
}
