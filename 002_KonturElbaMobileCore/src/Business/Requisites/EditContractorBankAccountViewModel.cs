/*
 * Creates or edits one bank account of a contractor on a modal page. Init must run first: it loads
 * the organization, remembers the contractor id and either builds a blank RUB current account or
 * loads the existing one, throwing if it is gone. Every editable property writes straight into the
 * BankAccount entity, with default and closed kept mutually exclusive. Save trims the comment,
 * stamps the contractor id, asserts validation and checks the account number against the BIK
 * control sum, asking the user to confirm on a mismatch. Delete and ChangeBank route through a
 * confirmation alert and the bank autocomplete.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;


namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    [ViewModelApiRestrictions(RestrictionType.ContractorBankAccounts)]
    public class EditContractorBankAccountViewModel : EditBankAccountBaseViewModel, IModalPage, IInitableModel<EditContractorBankAccountViewModel.InputData>
    {
        private readonly BankAutocompleteSource bankAutocompleteSource;
        private readonly ContractorBankAccountRepository bankAccountRepository;
        private readonly IDialogs dialogs;
        private readonly OrganizationRepository organizationRepository;
        private readonly OfflineAnalytics offlineAnalitics;

        public class InputData
        {
            public Guid? BankAccountId { get; }
            public Guid ContractorId { get; }

            public InputData(Contractor contractor, Guid? bankAccountId = null)
            {
                BankAccountId = bankAccountId;
                ContractorId = contractor.Id;
            }
        }

        /// <summary>
        /// Taken from InputData in Init and written onto BankAccount on every Save, so the stored
        /// account always belongs to the contractor the page was opened for.
        /// </summary>
        private Guid contractorId;
        
        private Organization organization { get; set; }

        /// <summary>
        /// Reset to false at the start of Save and set true only right before the repository save,
        /// so a cancelled mismatch alert leaves it false; callers read it through Output.
        /// </summary>
        public bool Saved { get; set; }

        public EditContractorBankAccountViewModel(
            OrganizationScope organizationScope,
            BankAutocompleteSource bankAutocompleteSource,
            ContractorBankAccountRepository bankAccountRepository,
            IDialogs dialogs,
            OrganizationRepository organizationRepository,
            OfflineAnalytics offlineAnalitics
        ) : base(organizationScope)
        {
            this.bankAutocompleteSource = bankAutocompleteSource;
            this.bankAccountRepository = bankAccountRepository;
            this.dialogs = dialogs;
            this.organizationRepository = organizationRepository;
            this.offlineAnalitics = offlineAnalitics;
        }

        public override bool CanDelete
        {
            get
            {
                // A new account has no id in use and is never offered for deletion.
                if (IsNewAccount) return false;

                var bankAccountId = BankAccount.Id;
                // Deletable only when no Document and no KdrLine references this account id; each
                // Any stops at the first match.
                return !organizationScope
                           .Select<Document>()
                           .Any(x => x.ContractorBankAccountId == bankAccountId) &&
                       !organizationScope
                           .Select<KdrLine>()
                           .Any(x => x.ContractorBankAccountId == bankAccountId);
            }
        }

        /// <summary>
        /// The setter copies BIK, name and correspondent account from the chosen bank; the private
        /// getter rebuilds a snapshot of the current values to preselect in the autocomplete.
        /// </summary>
        public BankInfoForAutocomplete BankAccountInfo
        {
            set
            {
                BankAccount.Bik = value.BankInfo.Bik;
                BankAccount.BankName = value.BankInfo.Name;
                BankAccount.CorrAccount = value.BankInfo.CorrAccount;
            }
            private get
            {
                return new BankInfoForAutocomplete(new MobileBankInfo
                {
                    Bik = BankAccount.Bik,
                    Name = BankAccount.BankName,
                    CorrAccount = BankAccount.CorrAccount
                });
            }
        }

        public override bool IsDefault
        {
            get { return BankAccount.IsDefault; }
            set
            {
                BankAccount.IsDefault = value;
                // Clearing IsDefault leaves Closed as it is.
                if (value && BankAccount.Closed)
                    BankAccount.Closed = false; //default account can't be closed
            }
        }

        public override bool IsClosed
        {
            get { return BankAccount.Closed; }
            set
            {
                BankAccount.Closed = value;
                // Clearing IsClosed leaves IsDefault as it is.
                if (value && BankAccount.IsDefault)
                    BankAccount.IsDefault = false; //closed account can't be default
            }
        }

        public ContractorBankAccount BankAccount { get; private set; }

        public override string Bik
        {
            get { return BankAccount.Bik; }
        }

        public override string BankAccountNumber
        {
            get { return BankAccountHelpers.AccountNumberSplit(BankAccount.AccountNumber); }
            // Spaces are stripped before storing, so a grouped entry such as "4070 2810" is saved
            // as "40702810"; the getter regroups it for display through the helper.
            set { BankAccount.AccountNumber = value.Replace(" ", ""); }
        }

        public override string Comment
        {
            get { return BankAccount.Comment; }
            set { BankAccount.Comment = value; }
        }

        public override string BankName
        {
            get { return BankAccount.BankName; }
        }

        public void Init(InputData data)
        {
            organization = organizationRepository.Get();
            contractorId = data.ContractorId;
            // The account counts as new exactly when no id was passed in.
            IsNewAccount = !data.BankAccountId.HasValue;

            // A new account starts with an empty number, RUB currency and the current-account
            // type.
            BankAccount = !data.BankAccountId.HasValue ? 
                new ContractorBankAccount{AccountNumber = "", CurrencyCharCode = "RUB", Type = MobileBankAccountType.CurrentAccount} : 
                organizationScope.GetByIdOrDefault<ContractorBankAccount>(data.BankAccountId.Value);
            
            // Only the lookup branch can yield null here, since the new-account branch always
            // builds an entity.
            if (BankAccount == null) throw new EntityNotFoundException("Банковский счёт был удалён на сервере");
        }

        public override async Task<IActionResult> Delete()
        {
            // This event is sent before the confirmation, so it fires even when the user backs
            // out.
            offlineAnalitics.SendEvent("DeleteContractorBankAccount");
            return await dialogs.NewAlert()
                                .SetTitle("Удалить счёт?")
                                .SetMainButton(
                                    new ButtonForAlert("Удалить", () =>
                                    {
                                        offlineAnalitics.SendEvent("DeleteContractorBankAccountSuccess");
                                        // Deletion is a flag on the entity saved through the
                                        // repository, followed by closing the modal.
                                        BankAccount.Deleted = true;
                                        bankAccountRepository.Save(BankAccount);
                                        return Close();
                                }), true)
                                .AsMenuWhenIos()
                                .ShowAsync();
        }


        public override async Task<IActionResult> Save()
        {
            Saved = false;

            // The event name is chosen by whether Init created the account.
            offlineAnalitics.SendEvent(IsNewAccount ? "CreateContractorBankAccount" : "UpdateContractorBankAccount");
            // A null comment is left as null; otherwise surrounding whitespace is removed before
            // saving.
            if (BankAccount.Comment != null)
                BankAccount.Comment = BankAccount.Comment.TrimSafe();
            
            // Stamped before validation and saving, so an account loaded by id is always saved
            // under the current contractor.
            BankAccount.ContractorId = contractorId;

            // Validation is asserted after the comment and contractor id are set and before any
            // control-sum check or save.
            validation.AssertValidation();

            // A missing BIK is passed as an empty string; when the number matches the BIK control
            // sum the account is saved and the modal closes without asking.
            if (AccountNumberValidator.MatchControlSum(BankAccount.AccountNumber, Bik.EmptyIfNull()))
            {
                Saved = true;
                bankAccountRepository.Save(BankAccount);
                return Close();
            }

            // On a mismatch the user chooses: the main button saves anyway and closes, the hide
            // button returns to editing with Saved still false.
            return await dialogs.NewAlert()
                                .SetTitle("Расчетный счёт не соответствует БИК банка. Вы уверены, что хотите сохранить его?")
                                .SetMainButton(new ButtonForAlert("Сохранить", () =>
                                {
                                    Saved = true;
                                    bankAccountRepository.Save(BankAccount);
                                    return Close();
                                }), false)
                                .SetHideButton("Отредактировать")
                                .ShowAsync();
        }

        /// <summary>
        /// Returns the view model itself, so the caller can read Saved and BankAccount after the
        /// modal closes.
        /// </summary>
        public object Output()
        {
            return this;
        }

        public override IActionResult ChangeBank()
        {
            // The current bank is preselected from BankAccountInfo, and OnlySelect limits the
            // result to an entry picked from the source.
            var input = new AutocompleteViewModelInputData<BankInfoForAutocomplete>
            {
                CurrentValue = BankAccountInfo,
                Title = "Банк",
                Source = bankAutocompleteSource,
                OnlySelect = true,
                Placeholder = "Название или БИК банка",
                ShowLoader = true
            };

            return this.GoToAutocomplete(input, data =>
                                         {
                                             // A callback that does not ask to save leaves the
                                             // account untouched.
                                             if (!data.NeedSave)
                                                 return;

                                             BankAccountInfo = data.SelectedValue;
                                             // The setter above already set the name from
                                             // BankInfo; it is then overwritten with the text
                                             // returned by the autocomplete.
                                             if (BankAccount != null)
                                             {
                                                 BankAccount.BankName = data.Text;
                                             }
                                         });
        }

        public override IActionResult CommentTrimOnLostFocus()
        {
            // Trimming on focus loss keeps the field in the same shape Save produces;
            // NoActionResult keeps the page open.
            BankAccount.Comment = BankAccount.Comment.TrimSafe();
            return new NoActionResult();
        }

        public override Guid BankAccountId => BankAccount.Id;

        /// <summary>
        /// Lists the distinct numbers of the contractor's other accounts, excluding this one by id.
        /// </summary>
        public override string[] ExistingBankAccounts => organizationScope.Select<ContractorBankAccount>()
                            .Where(x => x.Id != BankAccountId && x.ContractorId == BankAccount.ContractorId).ToArray()
                            .Select(x => x.AccountNumber).Distinct().ToArray();

        /// <summary>
        /// Contractor accounts have no payments tax scheme, so the option is hidden and its title
        /// left empty.
        /// </summary>
        public override bool ShowPaymentsTaxScheme => false;

        public override string PaymentsTaxSchemeTitle => "";

        /// <summary>
        /// Explains that an account in use cannot be removed and suggests marking it closed
        /// instead.
        /// </summary>
        public override string CantDeleteText => "Удалить счёт можно, если вы не создали с ним\n" +
                                                 "ни одного поступления, списания или документа.\n" +
                                                 "Вместо удаления пометьте счёт как закрытый.";

        public override bool CanBeEdited => true;
    }
}
