/*
 * Backs the requisites screen. It turns the organization's data into display strings for the name,
 * tax regimes, people and bank accounts, and a set of flag properties decides which blocks to
 * show. A manager, detected once at construction, gets a read-only view. InitRequisites fills the
 * cached fields that the computed properties read. Edit actions return navigation results whose
 * completion callbacks reload the accounts or rerun Init. Pull-to-refresh fetches from the server
 * and then calls Reinit, guarded by an injected in-progress flag; LoadDataAsync starts a pull only
 * when the current year's regional USN data is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Focus;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class RequisitesViewModel : BaseRequisitesViewModel, IModalPage, IAsynchronousModel
    {
        private readonly IClipboard clipboard;
        private readonly IOrganizationScope organizationScope;
        private readonly ShareRequisitesService shareRequisitesService;
        private readonly PreloginScreenHelper preloginScreenHelper;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly IServer server;
        private readonly PullToRefreshDataLoadingInProgress pullToRefreshDataLoadingInProgress;

        public BankAccountViewData[] BankAccountsViews { get; private set; }
        /// <summary>
        /// Reads BankAccountsViews.Length, so it is valid only after LoadBankAccounts has filled
        /// the array.
        /// </summary>
        public string BankAccountsTitle => BankAccountHelpers.GetBankAccountsTitlePlural(BankAccountsViews.Length);
        public string AccountantFullname { get; private set; }
        public string BossFullname { get; private set; }
        /// <summary>
        /// True only for an individual entrepreneur whose organization is flagged as having
        /// employees.
        /// </summary>
        public bool HasEmploees => Organization.HasEmployees && OrganizationHelpers.IsIp(Organization);
        public bool ShowFullRequisitesForm => Organization.Inn.IsFilled();
        public bool IsOgrnKppOkpoFilled => Organization.Ogrn.IsFilled()
                                           && Organization.Kpp.IsFilled()
                                           && Organization.Okpo.IsFilled();

        /// <summary>
        /// True when any one of the four codes is filled, unlike IsOgrnKppOkpoFilled, which needs
        /// all three of its codes.
        /// </summary>
        public bool ShowInnKppOkpoOgrnInformation => Organization.Inn.IsFilled()
                                                     || Organization.Okpo.IsFilled()
                                                     || Organization.Ogrn.IsFilled()
                                                     || Organization.Kpp.IsFilled();
        /// <summary>
        /// Cutoff for listing ENVD. Both InitRequisites and ShowTaxes compare against it.
        /// </summary>
        readonly DateTime Year2021 = new DateTime(2021, 1, 1);
        
        public RequisitesViewModel(
            IClipboard clipboard,
            IOrganizationScope organizationScope,
            IFocusApi focusApi,
            OrganizationRepository organizationRepository,
            ShareRequisitesService shareRequisitesService,
            PreloginScreenHelper preloginScreenHelper,
            ExceptionsHandler exceptionsHandler,
            IServer server,
            PullToRefreshDataLoadingInProgress pullToRefreshDataLoadingInProgress,
            IAbonentContext abonentContext)
            : base(focusApi, organizationRepository)
        {
            this.clipboard = clipboard;
            this.organizationScope = organizationScope;
            this.shareRequisitesService = shareRequisitesService;
            this.preloginScreenHelper = preloginScreenHelper;
            this.exceptionsHandler = exceptionsHandler;
            this.server = server;
            this.pullToRefreshDataLoadingInProgress = pullToRefreshDataLoadingInProgress;
            // Computed once here. Every visibility flag and each card's Clickable read this value,
            // so a role change takes effect only in a new instance.
            IsManager = abonentContext.IsManager();
        }

        public string TaxesHtmlList { get; private set; }

        private bool firstReinit = true;

        public void Reinit()
        {
            // The first call only clears the flag and returns. Init runs only from the second call
            // on, whichever caller makes it.
            if (firstReinit)
            {
                firstReinit = false;
                return;
            }
            Init();
        }

        protected override void InitRequisites()
        {
            // Collects one HTML line per active tax regime, each starting with an em-dash entity.
            // The lines are joined with <br/> further down.
            var taxesList = new List<string>();
            if (Organization.TaxData.Envd)
            {
                // ENVD is listed only when the registration date is unknown or earlier than
                // 2021-01-01. For example, registration on 2021-03-01 with Envd set adds no line.
                // ShowTaxes repeats this rule, so the two must stay in step.
                if (Organization.RegistrationDate == null || Organization.RegistrationDate.Value.Date < Year2021)
                {
                    taxesList.Add("&#8212; ЕНВД до 01.01.2021");
                }
            }
            if (Organization.TaxData.Usn6)
            {
                // Both USN lines get the same rate suffix from GetTaxValueString.
                taxesList.Add("&#8212; УСН, &laquo;Доходы&raquo;" + GetTaxValueString());
            }
            if (Organization.TaxData.Usn15)
            {
                taxesList.Add("&#8212; УСН, &laquo;Доходы минус расходы&raquo;" + GetTaxValueString());
            }
            if (Organization.TaxData.Patent)
            {
                taxesList.Add("&#8212; Патент");
            }

            // Fio is read later by GetNameOrganization for the "ИП " form, so it must be set
            // before OrganizationFullName is read.
            Fio = new Fullname
                {
                    Name = Organization.Name,
                    Surname = Organization.Surname,
                    Patronymic = Organization.Patronymic
                }
                .Format();

            BossFullname = Organization.BossFullname.Format();

            AccountantFullname = Organization.AccountantFullname.Format();

            TaxesHtmlList = string.Join("<br/>", taxesList);

            // Runs last. BankAccountsTitle, ShowBankAccounts and ShowNoRequisitesForManager all
            // read the array it builds.
            LoadBankAccounts();
        }

        private string GetTaxValueString()
        {
            // Without an assigned region, the rate is omitted and only the regime name is shown.
            if (!Organization.RegionAssigned)
                return "";
            // The leading space separates the rate from the closing quote of the regime name, and
            // the percent sign follows the formatted number.
            return " " + MoneyHelpers.FormatIntDecimal(Organization.TaxData.UsnTaxRate, 2, true) + "%";
        }

        private void LoadBankAccounts()
        {
            // Materialized once because the list is enumerated several times: by Any, by Where,
            // and by GetTransitAccountNumber for each account.
            var bankAccounts = organizationScope.Select<BankAccount>().ToArray();
            // Counts all accounts, Special ones included. One non-RUB account makes every card,
            // ruble ones too, show its currency.
            var showCurrency = bankAccounts.Any(x => x.Type != MobileBankAccountType.RUB);
            // Special accounts are dropped from display but still take part in the currency check
            // and the transit-number lookup. Sorting on !IsDefault puts the default account first
            // (false sorts before true), and the rest follow by creation time. For example, a
            // default account created last still appears at the top.
            BankAccountsViews = bankAccounts
                .Where(x => x.Type != MobileBankAccountType.Special)
                .Select(x => new BankAccountViewData
                {
                    BankAccount = x,
                    ShowCurrency = showCurrency,
                    TransitAccountNumber = bankAccounts.GetTransitAccountNumber(x),
                    Clickable = !IsManager
                })
                .OrderBy(x => !x.BankAccount.IsDefault)
                .ThenBy(x => x.BankAccount.Created)
                .ToArray();
        }

        public bool IsInnFilled => Organization.Inn.IsFilled();
        public bool IsManager { get; private set; }
        /// <summary>
        /// A manager sees the name row even when no INN is filled.
        /// </summary>
        public bool ShowOrganizationName => OrganizationFullName.IsFilled() && (IsInnFilled || IsManager);
        public bool ShowInnInputBox => !IsInnFilled && !IsManager;
        public bool ShowEditMenu => IsInnFilled && !IsManager;
        
        /// <summary>
        /// True only for a manager when the name, codes, accounts, address, phone and people are
        /// all empty. ShowDataBlock uses it to hide the data block.
        /// </summary>
        public bool ShowNoRequisitesForManager =>
            IsManager
            && !ShowOrganizationName
            && !IsInnFilled
            && Organization.Ogrn.IsNotFilled()
            && Organization.Kpp.IsNotFilled()
            && Organization.Okpo.IsNotFilled()
            && BankAccountsViews.IsEmpty()
            && Organization.BusinessAddress.IsNotFilled()
            && Organization.BusinessAddress.IsNotFilled()
            && Organization.Phone.IsNotFilled()
            && Organization.PostOfTheBoss.IsNotFilled()
            && Organization.BossFullname.IsEmpty()
            && Organization.AccountantFullname.IsEmpty();

        public bool ShowSetTaxButton => !ShowTaxes && !IsManager;
        public bool ShowAddBankAccountButton => !IsManager;

        public string OrganizationFullName => GetNameOrganization();
        public string DateOfRegistration => DateTimeHelpers.GetDDMMYYYY(Organization.RegistrationDate);
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads IsInnFilled || (IsManager &amp;&amp;
        /// !ShowNoRequisitesForManager).
        /// </summary>
        public bool ShowDataBlock => IsInnFilled || IsManager && !ShowNoRequisitesForManager;
        /// <summary>
        /// A non-manager sees accounts once an INN is filled. A manager sees them only when at
        /// least one displayed account exists.
        /// </summary>
        public bool ShowBankAccounts => IsInnFilled && !IsManager || IsManager && BankAccountsViews.Any();

        private string GetNameOrganization()
        {
            // When HaveName is false, the name text is empty and ShowOrganizationName is false.
            if (!Organization.HaveName())
            {
                return "";
            }
            if (!Organization.OrganizationFullName.IsEmpty())
            {

                // Only the first three characters are checked for "ООО", and double quotes are
                // stripped in both branches. For example, Рога и копыта becomes ООО "Рога и
                // копыта", while a name already starting with ООО is kept minus its quotes.
                if (!Organization.OrganizationFullName.Substring(0, Math.Min(Organization.OrganizationFullName.Length, 3)).Contains("ООО"))
                    return "ООО \"" + Organization.OrganizationFullName.Replace("\"", "") + "\"";
                return Organization.OrganizationFullName.Replace("\"", "") ?? "";
            }
            // Without a full name, a non-IP gets the generic LLC wording. An IP gets "ИП " plus
            // Fio when any name part is set, and the generic IP wording otherwise.
            if (!OrganizationHelpers.IsIp(Organization))
            {
                return "Общество с ограниченной ответственностью";
            }
            if (!Organization.Surname.IsEmpty() || !Organization.Name.IsEmpty() || !Organization.Patronymic.IsEmpty())
            {
                return "ИП " + Fio;
            }
            return "Индивидуальный предприниматель";
        }

        public bool ShowClosingDate => Organization.ClosingDate.HasValue;

        /// <summary>
        /// Grammatical agreement: "Закрыт" for an IP, "Закрыто" otherwise, then " с " and the date
        /// from GetDDMMYYYY.
        /// </summary>
        public string ClosingDate => (Organization.ClosingDate.HasValue
            ? (OrganizationHelpers.IsIp(Organization) ? "Закрыт" : "Закрыто") + " с " + Organization.ClosingDate.GetDDMMYYYY()
            : "");

        /// <summary>
        /// Opens the editor in Focus editing mode with the found organization, pushed onto the
        /// screen history.
        /// </summary>
        protected override IActionResult ProcessFoundOrganization(Organization organization)
        {
            return new GoToFullscreenActionResult(
                typeof(EditRequisitesViewModel),
                ScreenHistory.Push,
                new EditRequisitesViewModel.InputData(organization, EditRequisitesViewModel.InputMode.Normal,
                    EditRequisitesViewModel.EditingMode.Focus, null, null, null));
        }

        /// <summary>
        /// Stops the loading state and puts the Focus message into AllFieldsError. ValidateAll then
        /// shows it on the form, and no navigation happens.
        /// </summary>
        protected override IActionResult ProcessFocusException(FocusException focusException)
        {
            LoadingDataFromFocus = false;
            AllFieldsError = focusException.Message;
            validation.ValidateAll();
            return new NoActionResult();
        }

        public IActionResult AddBankAccount()
        {
            // A null id opens the editor for a new account. The account list is reloaded whatever
            // the editor returns.
            return GoToModalFullScreen<EditBankAccountViewModel, Guid?>(null, data =>
            {
                LoadBankAccounts();
            });
        }

        public IActionResult GoToManualMode()
        {
            // The typed INN is passed to the manual editor only if it validates. Otherwise null is
            // passed, so the editor does not start with a bad value.
            var validationResult = InnValidator.Validate(Inn);
            return new GoToModalFullScreenActionResult(typeof(EditRequisitesViewModel), new EditRequisitesViewModel.InputData(Organization,
                EditRequisitesViewModel.InputMode.Normal, EditRequisitesViewModel.EditingMode.Normal, !validationResult.IsError ? Inn : null, null, null), success =>
                {
                    // The callback result is cast to bool, and Init reruns only on true.
                    if ((bool) success)
                        Init();
                });
        }

        public IActionResult EditBankAccount(BankAccountViewData data)
        {
            // Cards are built with Clickable = !IsManager, so a manager's tap does nothing.
            if (!data.Clickable)
            {
                return new NoActionResult();
            }
            var account = data.BankAccount;

            // Non-ruble accounts and accounts integrated through an application or statement are
            // refused with an alert. Only other ruble accounts reach the editor.
            if (account.CurrencyCharCode != "RUB")
                return new AlertActionResult("Валютные счета можно редактировать только в веб-версии Эльбы");
            if (account.IntegrationState == MobileBankAccountIntegrationStatus.Application
                || account.IntegrationState == MobileBankAccountIntegrationStatus.Statement)
                return new AlertActionResult("Интегрированные счета можно редактировать только в веб-версии Эльбы");
            // On return from the editor, accounts are reloaded so edits to the default flag or the
            // details show at once.
            return GoToModalFullScreen<EditBankAccountViewModel, Guid?>(account.Id, x =>
            {
                LoadBankAccounts();
            });
        }

        public object Output() => null;

        public bool ShowTaxes
        {
            get
            {
                // Mirrors the conditions in InitRequisites, so this is true exactly when
                // TaxesHtmlList is non-empty. ShowSetTaxButton is its negation for non-managers.
                return (Organization.TaxData.Envd && (Organization.RegistrationDate == null ||
                                                      Organization.RegistrationDate.Value.Date < Year2021)) ||
                       Organization.TaxData.Usn15 ||
                       Organization.TaxData.Usn6 ||
                       Organization.TaxData.Patent;
            }
        }

        private string Fio { get; set; }

        public string OgrnHint
        {
            get
            {
                if (!IsIp)
                    return "ОГРН";
                return "ОГРНИП";
            }
        }

        public IActionResult Login()
        {
            return preloginScreenHelper.GoToFullscreeen();
        }

        public IActionResult EditRequisites()
        {
            return new GoToFullscreenActionResult(
                typeof(EditRequisitesViewModel),
                ScreenHistory.Push,
                new EditRequisitesViewModel.InputData(Organization, EditRequisitesViewModel.InputMode.Normal,
                    EditRequisitesViewModel.EditingMode.Normal, null, null, null));
        }

        public async Task<IActionResult> ShareRequisities()
        {
            return await shareRequisitesService.Share(Organization, BankAccountsViews);
        }

        /// <summary>
        /// Opens the same editor as EditRequisites, but does nothing for a manager.
        /// </summary>
        public IActionResult EditTaxes()
        {
            if (IsManager)
                return new NoActionResult();

            return new GoToFullscreenActionResult(
                typeof(EditRequisitesViewModel),
                ScreenHistory.Push,
                new EditRequisitesViewModel.InputData(Organization, EditRequisitesViewModel.InputMode.Normal,
                    EditRequisitesViewModel.EditingMode.Normal, null, null, null));
        }

        public void CopyInnToClipboard()
        {
            this.clipboard.PutString(Organization.Inn);
        }

        public event Action<bool> OnRefreshStateChanged;
        private bool IsPullToRefreshing => pullToRefreshDataLoadingInProgress.IsInProgress();

        public async Task<IActionResult> OnPullToRefresh()
        {
            // Refuses to start while a pull is in progress. The flag lives in the injected
            // pullToRefreshDataLoadingInProgress object, not in this class.
            if (IsPullToRefreshing)
            {
                return new NoActionResult();
            }
            pullToRefreshDataLoadingInProgress.Start();
            OnRefreshStateChanged?.Invoke(true);
            try
            {
                await server.Pull(null);
                // Subject to Reinit's first-call skip. Init runs only if Reinit has already been
                // called once before.
                Reinit();
                return new NoActionResult();
            }
            catch (ElbaWebException)
            {
                return new NoActionResult();
            }
            catch (Exception ex)
            {
                exceptionsHandler.Handle(ex);
                return new NoActionResult();
            }
            finally
            {
                // The finally block clears the flag and notifies false on success and failure
                // alike, so the refresh indicator always stops.
                pullToRefreshDataLoadingInProgress.Stop();
                OnRefreshStateChanged?.Invoke(false);
            }

        }

        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            // Looks for RegionUsnData whose Year equals the current year. For example, on the
            // first launch in a new year no such record exists, so a full pull runs; otherwise
            // nothing is loaded.
            var actual = organizationScope.Select<RegionUsnData>()
                .Where(x => x.Year == DateTimeHelpers.Now.Year).FirstOrDefault();
            return actual != null ? new NoActionResult() : await OnPullToRefresh();
        }
    }
}
