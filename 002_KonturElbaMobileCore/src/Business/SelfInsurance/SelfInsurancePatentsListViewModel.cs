/*
 * Shows the patents of a self-insurance task as a list, opens an editor for each one, and saves
 * the edits through the patent APIs. Init must run first: it stores the task data and loads the
 * organization, which Title, Items and the editing flow all read. Items builds fresh view rows
 * from the task information on every read. GoToDetail opens the editing page as a full-screen
 * modal, and its result goes to CompleteEditing. That method saves the change, refreshes or
 * patches the task information and calls ReloadView so the UI reads Items again.
 */
namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Api.Reports;
    using Core.Helpers;
    using Helpers;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
    using ModelBinding.ActionResults;
    using ModelBinding.ViewModel;
    using PlatformDetecting;
    using Storage;
    using Tasks;
    using UI.ActionResults;
    using UI.Dialogs;
    using ApplicationState;
    using DomainModel.Organizations;
    using Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;

    /// <summary>
    /// Runs in two modes chosen by InitData. The fill-missing mode only asks for tax bases on cards
    /// and gates the Next button. The normal mode lists income per patent and lets the user add new
    /// ones.
    /// </summary>
    public class SelfInsurancePatentsListViewModel : ElbaViewModel, IInitableModel<SelfInsurancePatentsListViewModel.InitData>, IModalPage
    {
        public class InitData : SelfInsuranceViewModelInitInformationFull
        {
            /// <summary>
            /// When true, only Cards are listed, there is no add button and NextButtonEnabled can
            /// become true.
            /// </summary>
            public bool TaxBaseFillMissing { get; }
            public InitData(MobileSelfInsuranceTaskInfo information, ReportingTaskListView taskListView, bool taxBaseFillMissing = false) : base(information, taskListView)
            {
                this.TaxBaseFillMissing = taxBaseFillMissing;
            }
        }

        public enum PatentViewMode
        {
            Patent,
            AddButton,
            /// <summary>
            /// Value shares the underlying value of Patent, so the two compare equal.
            /// </summary>
            Value = Patent,
        }

        public class PatentView
        {
            public IMobilePatent Patent { get; private set; }

            public PatentViewMode Mode { get; private set; }

            public string Text { get; private set; }

            public string WarningText { get; private set; }
            
            public string OrgClosingWarningText { get; private set; }

            public int? Number { get; private set; }

            private bool MoreThanOnePatent { get; set; }
            
            public bool IsFillMissing { get; private set; }

            public bool LastItem { get; set; }

            /// <summary>
            /// Index arrives 1-based from Items, so the first patent gets Number 1.
            /// </summary>
            public static PatentView CreateSum(IMobilePatent patent, int index, bool moreThanOne, DateTime? closingDate)
            {
                var patentView = new PatentView
                {
                    Text = patent.Income.FormatMoneyWithCopecksAndSpaces(false),
                    Mode = PatentViewMode.Patent,
                    Patent = patent,
                    Number = index,
                    MoreThanOnePatent = moreThanOne
                };
                // The closing-date warning is set only for card entries, when the organization has
                // a closing date that falls on or before the card's EndDate.
                patentView.OrgClosingWarningText = patent is MobilePatentEntry entry && closingDate is DateTime date && date <= entry.EndDate 
                    ? $"Потенциальный доход на патенте Эльба рассчитывает с учётом даты закрытия ИП — {closingDate.GetDDMMYYYY()}" 
                    : null; 
                return patentView;
            }
            
            public static PatentView CreateTaxBaseFillMissing(MobilePatentEntry patent)
            {
                var patentView = new PatentView
                {
                    Text = patent.TaxBase?.FormatMoneyWithCopecksAndSpaces(false),
                    Mode = PatentViewMode.Patent,
                    Patent = patent
                };
                // A TaxBase that is null or exactly zero gets the prompt. Any other value leaves
                // WarningText null.
                patentView.WarningText = patent.TaxBase == null || patent.TaxBase.Value == 0M ? "Укажите налоговую базу" : null;
                // Rows from this factory get no Number, which GoToDetail replaces with a
                // count-based number.
                patentView.IsFillMissing = true;
                return patentView;
            } 

            public static PatentView CreateAddButton()
            {
                var patentView = new PatentView
                {
                    Mode = PatentViewMode.AddButton
                };
                return patentView;
            }

            public string GetTitle()
            {
                // This outer if governs only the inner if/else. When the name is missing, control
                // falls through to the numbered title below.
                if (this.Patent is MobilePatentEntry entry && entry.Name.IsFilled())
                    if (this.IsFillMissing)
                    {
                        // Examples: a name "№ 12" gives "Патент № 12", and a name "Ремонт" gives
                        // "Патент «Ремонт»" here but plain "Ремонт" in the non-fill branch.
                        return entry.Name.StartsWith("№") ? $"Патент {entry.Name}" : $"Патент «{entry.Name}»";
                    }
                    else
                    {
                        return entry.Name.StartsWith("№") ? $"Патент {entry.Name}" : entry.Name;
                    }
                    // A numbered title needs more than one patent. With three patents, the second
                    // row reads "Доход по патенту №2".
                    if (this.MoreThanOnePatent && this.Number != null && this.Number > 0)
                    return $"Доход по патенту №{this.Number}";
                return "Доход по патенту";
            }
        }

        private readonly WaitWindowHelper waitWindowHelper;
        private readonly IMobilePatentEntryApi patentEntryApi;
        private readonly IMobilePatentEntityApi patentEntityApi;
        private readonly ISelfInsuranceApi selfInsuranceApi;

        private readonly ICurrentPlatformDetector currentPlatformDetector;
        private readonly TaskNavigator taskNavigator;
        private readonly IDatabase database;

        private readonly IOrganizationContext organizationContext;
        private readonly OrganizationRepository organizationRepository;
        private Organization organization;

        public SelfInsurancePatentsListViewModel(
            WaitWindowHelper waitWindowHelper,
            IMobilePatentEntryApi patentEntryApi, 
            IMobilePatentEntityApi patentEntityApi, 
            ISelfInsuranceApi selfInsuranceApi, 
            ICurrentPlatformDetector currentPlatformDetector,
            TaskNavigator taskNavigator,
            IDatabase database,
            IOrganizationContext organizationContext, 
            OrganizationRepository organizationRepository)
        {
            this.waitWindowHelper = waitWindowHelper;
            this.patentEntityApi = patentEntityApi;
            this.patentEntryApi = patentEntryApi;
            this.selfInsuranceApi = selfInsuranceApi;
            this.currentPlatformDetector = currentPlatformDetector;
            this.taskNavigator = taskNavigator;
            this.database = database;
            this.organizationContext = organizationContext;
            this.organizationRepository = organizationRepository;
        }
        
        private bool IsAndroid()
        {
            return this.currentPlatformDetector.GetPlatform() == MobilePlatform.Android;
        }

        /// <summary>
        /// Set by Init. Every member below dereferences it.
        /// </summary>
        private InitData data;

        public void Init(InitData data)
        {
            this.data = data;
            // GetByIdOrDefault may return no organization, which GoToDetail and CompleteEditing
            // guard against with null-conditional reads.
            this.organization = database.GetByIdOrDefault<Organization>(organizationContext.Require());
        }

        public override string Title => data.TaxBaseFillMissing ? "Страховые взносы" : "Доход по патенту";

        public bool FillMissingMode => data.TaxBaseFillMissing;
        
        /// <summary>
        /// A missing MobilePatents or Cards makes the chain null, and GetValueOrDefault turns that
        /// into true. An empty Cards list also passes, because All over no items is true. Example:
        /// cards with tax bases 500 and 0 give false.
        /// </summary>
        public bool NextButtonEnabled => this.FillMissingMode && (data.Information.MobilePatents?.Cards?.All(p => p.TaxBase != null && p.TaxBase.Value > 0)).GetValueOrDefault(true);
        
        /// <summary>
        /// In fill-missing mode, the warning shows exactly when Next is disabled.
        /// </summary>
        public bool ShowWarning => FillMissingMode && !NextButtonEnabled;

        public Action ReloadView { get; set; }
        
        /// <summary>
        /// Decides by building the full Items list. On Android outside fill-missing mode, that list
        /// also contains the add-button row.
        /// </summary>
        public string AddButtonText => this.Items.IsEmpty() ? "Добавить патент" : "Добавить ещё один патент";

        private PatentView addButton;

        public PatentView[] Items
        {
            get
            {
                // UseCards picks the card list, otherwise the plain patent list. EmptyIfNull turns
                // a missing list into an empty array.
                var patents = (this.data.Information.MobilePatents.UseCards ? (IMobilePatent[])this.data.Information.MobilePatents.Cards : this.data.Information.MobilePatents.Patents).EmptyIfNull().ToArray();
                var moreThanOne = patents.Length > 1;
                // Fill-missing mode reads Cards directly rather than the patents array built
                // above.
                var viewItems = (this.data.TaxBaseFillMissing
                        ? data.Information.MobilePatents.Cards.Select(PatentView.CreateTaxBaseFillMissing)
                        : patents.Select((item, index) => PatentView.CreateSum(item, index + 1, moreThanOne, organization.ClosingDate)))
                    .ToList();
                // Marks the final patent row before the add button is appended, so the button
                // never carries LastItem.
                if (viewItems.Count > 0)
                    viewItems[viewItems.Count - 1].LastItem = true;
                
                // The add button is rebuilt on each read, and ButtonClick uses the instance from
                // the most recent read.
                this.addButton = PatentView.CreateAddButton();
                // The add button becomes a list row only on Android outside fill-missing mode.
                if (!this.data.TaxBaseFillMissing && this.IsAndroid())
                    viewItems.Add(this.addButton);
                return viewItems.ToArray();
            }
        }

        public async Task<IActionResult> NextButtonClick()
        {
            // When NextButtonEnabled is false, NoActionResult is returned and the page stays put.
            return NextButtonEnabled 
                ? await this.taskNavigator.GoToSelfInsuranceOutside(this.data.TaskListView, ScreenHistory.SkipMyself)
                : NoActionResult.Instance;
        }

        public IActionResult ButtonClick()
        {
            return GoToDetail(addButton);
        }

        public IActionResult GoToDetail(PatentView patentView)
        {
            var patent = patentView.Patent;
            // Example for a new patent with two existing ones: on Android, Items holds 2 rows plus
            // the button, so the number is 3. Elsewhere Items holds 2 rows, plus 1, which also
            // gives 3. The editor's result is passed to CompleteEditing.
            return GoToModalFullScreen<SelfInsurancePatentsEditingViewModel, SelfInsurancePatentsEditingViewModel.InitData>(
                new SelfInsurancePatentsEditingViewModel.InitData(patent, patentView.Number ?? (this.Items.Length + (this.IsAndroid() ? 0 : 1)), this.data.TaskListView.Task.Identity.Year, 
                    this.data.TaxBaseFillMissing, organization?.ClosingDate),
                                            async result => await this.CompleteEditing(result));
        }

        private async Task CompleteEditing(object editingResult)
        {
            // Any result that is not an editing Result is ignored, and nothing is saved.
            if (!(editingResult is SelfInsurancePatentsEditingViewModel.Result result))
                return;
            await this.waitWindowHelper.Save(async () =>
            {
                // A new patent is sent with a null Id, while updates and deletes use the Id from
                // the result.
                var isCreateMode = result.Mode == SelfInsurancePatentsEditingViewModel.ResultMode.Create;
                var id = isCreateMode ? (Guid?) null : result.Id;
                if (isCreateMode)
                {
                    // Creating a patent turns on the organization's Patent tax flag when it is
                    // explicitly false. A null TaxData is left alone.
                    if (organization?.TaxData != null && organization.TaxData.Patent == false)
                    {
                        organization.UpdateTaxData(td => td.Patent = true);
                        organizationRepository.Save(organization);
                    }
                }

                #region Патенты

                // Card entries go through the entry API, which has separate create, save and
                // remove calls. The StartDate and EndDate values must be present here.
                if (result.UseCards)
                {
                    var savedCard = new MobilePatentEntrySaveData
                    {
                        Id = id,
                        TaxBase = result.TaxBase,
                        StartDate = result.StartDate.Value,
                        EndDate = result.EndDate.Value,
                        Name = result.Name
                    };
                    switch (result.Mode)
                    {
                        case SelfInsurancePatentsEditingViewModel.ResultMode.Create:
                            await this.patentEntryApi.Create(savedCard);
                            break;
                        case SelfInsurancePatentsEditingViewModel.ResultMode.Update:
                            await this.patentEntryApi.Save(savedCard);
                            break;
                        case SelfInsurancePatentsEditingViewModel.ResultMode.Delete:
                            await this.patentEntryApi.Remove(result.Id);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else
                {
                    // The entity API has a single Save keyed by the task identity for both create
                    // and update. A null Id marks a new record.
                    switch (result.Mode)
                    {
                        case SelfInsurancePatentsEditingViewModel.ResultMode.Create:
                        case SelfInsurancePatentsEditingViewModel.ResultMode.Update:
                            await this.patentEntityApi.Save(
                                data.TaskListView.Task.Identity,
                                new MobilePatentEntitySaveData
                                {
                                    Id = id,
                                    TaxBase = result.TaxBase,
                                    TaxPeriod = result.TaxPeriod
                                });
                            break;
                        case SelfInsurancePatentsEditingViewModel.ResultMode.Delete:
                            await this.patentEntityApi.Remove(result.Id);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                #endregion
                
                // In fill-missing mode, the edited card's TaxBase is patched in place with no
                // GetTaskInfo call, so NextButtonEnabled re-evaluates on reload.
                if (this.data.TaxBaseFillMissing)
                    data.Information.MobilePatents.Cards.FirstOrDefault(p => p.Id == id).TaxBase = result.TaxBase;
                else
                {
                    // Otherwise the whole task information is fetched again, so numbering and sums
                    // reflect the server's state.
                    var information = await this.selfInsuranceApi.GetTaskInfo(data.TaskListView.Task.Identity);
                    data.Information = information;
                }

                // Runs last, inside the save wrapper, after the data is updated, so the view
                // rebuilds Items from the new information.
                this.ReloadView?.Invoke();
            });
        }

        public object Output()
        {
            // Returns the task information as the page's result, including any refetch or in-place
            // patch made during editing.
            return this.data.Information;
        }
    }
}
