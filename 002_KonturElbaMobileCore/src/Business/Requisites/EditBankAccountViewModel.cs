/*
 * Edits a single bank account in a modal, either a new one or an existing one loaded by id. Init
 * must run first: it loads the organization and sets up BankAccount, which nearly every property
 * then reads or writes directly. Save trims the comment, validates, and compares the account
 * number with the BIK control sum. On a mismatch it asks before saving. Delete asks for
 * confirmation and then flags the account as deleted. ReloadIntegrationState pulls from the server
 * and refreshes only the integration state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    [ViewModelApiRestrictions(RestrictionType.BankAccounts)]
    public class EditBankAccountViewModel : EditBankAccountBaseViewModel, IModalPage, IInitableModel<Guid?>
    {
        private readonly BankAutocompleteSource bankAutocompleteSource;
        private readonly BankAccountRepository bankAccountRepository;
        private readonly OrganizationRepository organizationRepository;
        private readonly OfflineAnalytics offlineAnalitics;
        private readonly IDialogs dialogs;
        private readonly ElbaWebLinkHelper elbaWebLinkHelper;
        private readonly IServer server;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly IDeviceInfo deviceInfo;
        private readonly ElbaEndpoint elbaEndpoint;

        /// <summary>
        /// Exposed publicly and used by ChangePaymentsTaxScheme to open the tax-scheme picker.
        /// </summary>
        public IGoToComboboxHelper comboboxHelper { get; }

        /// <summary>
        /// Loaded by Init; ShowPaymentsTaxScheme and the default tax scheme both depend on it.
        /// </summary>
        private Organization organization { get; set; }

        public EditBankAccountViewModel(OrganizationScope organizationScope, 
            BankAutocompleteSource bankAutocompleteSource, BankAccountRepository bankAccountRepository,
            OrganizationRepository organizationRepository, OfflineAnalytics offlineAnalitics, 
            IGoToComboboxHelper comboboxHelper, IDialogs dialogs, ElbaWebLinkHelper elbaWebLinkHelper, 
            IServer server, WaitWindowHelper waitWindowHelper, IDeviceInfo deviceInfo, ElbaEndpoint elbaEndpoint) : base(organizationScope)
        {
            this.dialogs = dialogs;
            this.elbaWebLinkHelper = elbaWebLinkHelper;
            this.server = server;
            this.waitWindowHelper = waitWindowHelper;
            this.deviceInfo = deviceInfo;
            this.elbaEndpoint = elbaEndpoint;
            this.comboboxHelper = comboboxHelper;
            this.bankAutocompleteSource = bankAutocompleteSource;
            this.bankAccountRepository = bankAccountRepository;
            this.organizationRepository = organizationRepository;
            this.offlineAnalitics = offlineAnalitics;
        }

        public override bool CanDelete
        {
            get
            {
                //запрещяем удалять новый счёт, интегрированные счета и те что исользуються 
                if (IsNewAccount || Integrated)
                    return false;

                // Deletion is also refused while any document or KDR line references this
                // account's Id, and both queries run on every read of CanDelete. Example: an
                // account used by one KdrLine and no Document passes the first query and is
                // refused by the second.
                var currentId = BankAccount.Id;
                var isExistsDocumentWithNextBankAccount = organizationScope.Select<Document>().Any(x => x.BankAccountId == currentId);
                if (isExistsDocumentWithNextBankAccount)
                    return false;

                var isKdrWithBankAccountExists = organizationScope.Select<KdrLine>().Any(x => x.BankAccountId == currentId);
                if (isKdrWithBankAccountExists)
                    return false;

                return true;
            }
        }

        public BankInfoForAutocomplete BankAccountInfo
        {
            // The getter is private and only seeds the bank autocomplete with the account's
            // current BIK, name and correspondent account.
            private get
            {
                return new BankInfoForAutocomplete(new MobileBankInfo()
                {
                    Bik = BankAccount.Bik,
                    Name = BankAccount.BankName,
                    CorrAccount = BankAccount.CorrAccount
                });
            }
            set
            {
                // Copies all three bank fields from the selected entry; ChangeBank then overwrites
                // BankName with the picker text.
                BankAccount.Bik = value.BankInfo.Bik;
                BankAccount.BankName = value.BankInfo.Name;
                BankAccount.CorrAccount = value.BankInfo.CorrAccount;
            }
        }

        /// <summary>
        /// Read-only here; the BIK changes only through BankAccountInfo.
        /// </summary>
        public override string Bik => BankAccount.Bik;

        public override bool IsDefault
        {
            get
            {
                return BankAccount.IsDefault;
            }
            set
            {
                BankAccount.IsDefault = value;
                // счёт не может быть одновременно закрытым и счётом по умолчанию
                if (value && BankAccount.Closed)
                {
                    BankAccount.Closed = false;
                }
            }
        }

        public override bool IsClosed
        {
            get
            {
                return BankAccount.Closed;
            }
            set
            {
                BankAccount.Closed = value;
                // счёт не может быть одновременно закрытым и счётом по умолчанию
                if (value && BankAccount.IsDefault)
                {
                    BankAccount.IsDefault = false;
                }
            }
        }

        public BankAccount BankAccount { get; private set; }

        public override string Comment
        {
            get
            {
                return BankAccount.Comment;
            }
            set
            {
                BankAccount.Comment = value;
            }
        }

        public override string BankName
        {
            get { return BankAccount.BankName; }
        }

        public override string BankAccountNumber
        {
            get
            {
                return BankAccount.AccountNumber;
            }
            set
            {
                // Stores the number without spaces, so a grouped entry like "4070 2810" is saved
                // as "40702810". The value must be non-null.
                BankAccount.AccountNumber = value.Replace(" ", "");
            }
        }

        public bool Saved { get; set; }

        public Action ReloadView { get; set; }

        public override string CantDeleteText => "Вы можете удалить счёт, если:\n— связь с банком не настроена\n— нет ни одного поступления или списания посчёту\n— счёт не указан ни в одном документе\nЕсли вы перестали пользоваться счётом, не удаляйте его, а отметьте закрытым.";

        public override string PaymentsTaxSchemeTitle => PaymentsTaxSchemeHelpers.GetTitle(BankAccount.PaymentsTaxScheme);

        /// <summary>
        /// Integrated accounts cannot be edited, and through CanDelete they cannot be deleted
        /// either.
        /// </summary>
        public override bool CanBeEdited => !Integrated;
        /// <summary>
        /// True for both the soon and the current can-be-integrated states.
        /// </summary>
        public bool CanBeIntegrated => BankAccount.IntegrationState == MobileBankAccountIntegrationStatus.SoonCanBeIntegrated
                                        || BankAccount.IntegrationState == MobileBankAccountIntegrationStatus.CanBeIntegrated;
        public bool Integrated => BankAccount.IntegrationState == MobileBankAccountIntegrationStatus.Integrated;

        /// <summary>
        /// Only two choices are offered; ChangePaymentsTaxScheme marks the one that matches the
        /// account.
        /// </summary>
        private BankPaymentsTaxSchemeItemForCombobox[] bankPaymentsTaxSchemeComboboxItems =
        {
            new BankPaymentsTaxSchemeItemForCombobox(Xamarin.DataContracts.CrossplatformEnums.PaymentTaxScheme.UsnOnly),
            new BankPaymentsTaxSchemeItemForCombobox(Xamarin.DataContracts.CrossplatformEnums.PaymentTaxScheme.Patent)
        };

        /// <summary>
        /// Depends on the organization loaded in Init.
        /// </summary>
        public override bool ShowPaymentsTaxScheme => OrganizationHelpers.IsUsnWithPatent(organization);

        public void Init(Guid? bankAccountId)
        {
            // Must run before the other members, because they all read BankAccount or
            // organization.
            organization = organizationRepository.Get();
            IsNewAccount = !bankAccountId.HasValue;
            bool needTaxScheme = !bankAccountId.HasValue;
            // An existing account comes from the organization scope and may be null if it is no
            // longer there. A new one starts with an empty number, RUB currency and the Workday
            // type.
            BankAccount = bankAccountId.HasValue
                ? organizationScope.GetByIdOrDefault<BankAccount>(bankAccountId.Value)
                : new BankAccount()
                {
                    AccountNumber = "",
                    CurrencyCharCode = "RUB",
                    Type = MobileBankAccountType.Workday
                };
            if (BankAccount == null)
                throw new EntityNotFoundException("Банковский счёт был удалён на сервере");

            // Only new accounts get a default scheme. An organization combining USN with a patent
            // gets UsnOnly, a patent-only one gets Patent, and any other gets UsnOnly. Existing
            // accounts keep their stored scheme.
            if (needTaxScheme)
            {
                if (OrganizationHelpers.IsUsnWithPatent(organization))
                    BankAccount.PaymentsTaxScheme = PaymentTaxScheme.UsnOnly;
                else if (OrganizationHelpers.IsPatent(organization))
                    BankAccount.PaymentsTaxScheme = PaymentTaxScheme.Patent;
                else
                    BankAccount.PaymentsTaxScheme = PaymentTaxScheme.UsnOnly;
            }
        }

        public async Task ReloadIntegrationState()
        {
            // The pull runs inside the wait window. Only IntegrationState is copied from the
            // refreshed entity, so unsaved edits in BankAccount are kept. If the account is absent
            // after the pull, the state is left as it was. ReloadView is invoked in both cases and
            // must be set before this call.
            await waitWindowHelper.Load(async () =>
            {
                await server.Pull();
                var bankAccount = organizationScope.GetByIdOrDefault<BankAccount>(BankAccount.Id);
                if (bankAccount != null)
                {
                    BankAccount.IntegrationState = bankAccount.IntegrationState;
                }

                ReloadView();
            });
        }

        public override async Task<IActionResult> Delete()
        {
            // Sent as soon as the confirmation opens, even if the user cancels; the success event
            // fires only when the delete button runs Do.
            offlineAnalitics.SendEvent("DeleteBankAccount");

            IActionResult Do()
            {
                offlineAnalitics.SendEvent("DeleteBankAccountSuccess");

                // Deletion is a flag saved through the repository rather than a removal, and then
                // the modal closes.
                BankAccount.Deleted = true;
                bankAccountRepository.Save(BankAccount);
                return Close();
            }

            return await dialogs.NewAlert()
                    .SetTitle("Удалить расчётный счёт?")
                    .SetMainButton(new ButtonForAlert("Удалить", Do), true)
                    .SetHideButton("Отменить")
                    .AsMenuWhenIos()
                    .ShowAsync();
        }

        public override async Task<IActionResult> Save()
        {
            offlineAnalitics.SendEvent(IsNewAccount ? "CreateBankAccount" : "UpdateBankAccount");

            // The comment is trimmed before validation runs; a null comment stays null.
            if (BankAccount.Comment != null)
            {
                BankAccount.Comment = BankAccount.Comment.TrimSafe();
            }
            validation.AssertValidation();

            IActionResult ConfirmedSave()
            {
                bankAccountRepository.Save(BankAccount);
                Saved = true;
                return Close();
            }

            // A number that matches the BIK control sum is saved without a prompt. On a mismatch,
            // the alert offers to save anyway through ConfirmedSave, while the hide button leaves
            // the account unsaved for further editing. A null BIK is passed as an empty string.
            if (AccountNumberValidator.MatchControlSum(BankAccount.AccountNumber, Bik.EmptyIfNull()))
            {
                bankAccountRepository.Save(BankAccount);
                Saved = true;
                
                return Close();
            }

            return await dialogs.NewAlert()
                .SetTitle("Расчетный счёт не соответствует БИК банка. Вы уверены, что хотите сохранить его?")
                .SetMainButton(new ButtonForAlert("Сохранить", ConfirmedSave), false)
                .SetHideButton("Отредактировать")
                .ShowAsync();
        }

        /// <summary>
        /// Returns the view model itself, so whoever opened the modal can read Saved and
        /// BankAccount afterwards.
        /// </summary>
        public object Output()
        {
            return this;
        }

        public override IActionResult ChangeBank()
        {
            // The picker starts from the current bank's details and searches
            // bankAutocompleteSource.
            var data = new AutocompleteViewModelInputData<BankInfoForAutocomplete>()
            {
                CurrentValue = BankAccountInfo,
                Title = "Банк",
                Source = bankAutocompleteSource,
                OnlySelect = true,
                Placeholder = "Название или БИК банка",
                ShowLoader = true,
            };

            return this.GoToAutocomplete(data,
                (x) =>
                {
                    // A cancelled pick changes nothing. Otherwise the three bank fields are
                    // copied, and BankName is then replaced by the entered text.
                    if (!x.NeedSave)
                        return;

                    BankAccountInfo = x.SelectedValue;
                    if (BankAccount != null)
                    {
                        BankAccount.BankName = x.Text;
                    }
                });
        }

        public override IActionResult CommentTrimOnLostFocus()
        {
            // Returns NoActionResult, so losing focus triggers no navigation.
            BankAccount.Comment = BankAccount.Comment.TrimSafe();
            return new NoActionResult();
        }

        public override async Task<IActionResult> ChangePaymentsTaxScheme()
        {
            // The current scheme is wrapped in a new item, so it is matched to an array entry by
            // Caption and Key rather than by reference.
            var items = new ComboboxViewModelInputData<BankPaymentsTaxSchemeItemForCombobox>
            {
                Title = "Расчётный счёт",
                Items = bankPaymentsTaxSchemeComboboxItems.WrapToComboboxDataWrapDictionary(
                    new BankPaymentsTaxSchemeItemForCombobox(BankAccount.PaymentsTaxScheme), 
                    (x, y) => x.Caption == y.Caption && x.Key == y.Key)
            };

            return await comboboxHelper.GoToCombobox(items, (data) =>
            {
                if (!data.NeedSave)
                    return;

                // Only the selected Key is stored on the account; a cancelled picker leaves the
                // scheme unchanged.
                BankAccount.PaymentsTaxScheme = data.SelectedValue.Key;
            });
        }

        public IActionResult GoToBankInWeb()
        {
            return RequisitesHelpers.GoToConfigurationOfBankAccounts(elbaWebLinkHelper, deviceInfo, elbaEndpoint);
        }

        public override Guid BankAccountId
        {
            get
            {
                return BankAccount.Id;
            }
        }

        public override string[] ExistingBankAccounts
        {
            get
            {
                // Collects the account numbers of every other account in the organization scope,
                // leaving this one out by Id and removing duplicates. Example: three other
                // accounts, two of which share one number, give two strings.
                var bankAccounts = organizationScope.Select<BankAccount>()
                    .Where(x => x.Id != BankAccountId)
                    .ToArray();
                return bankAccounts.Select(x => x.AccountNumber).Distinct().ToArray();
            }
        }
    }
}
