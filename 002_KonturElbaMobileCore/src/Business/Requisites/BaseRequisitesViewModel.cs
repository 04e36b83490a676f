/*
 * Base for requisites screens that auto-fill an organization from the Focus service when a full
 * INN is typed. Init loads the organization from the repository and builds the INN validator for
 * its legal form, so it must run before Define, IsIp, IsUl or InnChanged are used. InnChanged
 * filters out calls that should not trigger a lookup, validates the INN, queries Focus, and merges
 * the reply into a copy of the organization. Subclasses decide what to do with the merged copy or
 * a Focus error.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Focus;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public abstract class BaseRequisitesViewModel : ElbaViewModel, IDefineValidation, IInitableModel
    {
        protected readonly OrganizationRepository OrganizationRepository;
        protected readonly IFocusApi FocusApi;

        protected InnValidator InnValidator;

        public Organization Organization { get; protected set; }
        public string Inn { get; set; }
        public bool LoadingDataFromFocus { get; protected set; }
        private string oldSuccessText = "";

        protected string AllFieldsError { get; set; }

        public bool IsIp => Organization.LegalForm == MobileLegalFormType.IP;
        public bool IsUl => Organization.LegalForm == MobileLegalFormType.OOO;
        /// <summary>
        /// An IP's INN has 12 digits; any other legal form gets 10.
        /// </summary>
        public int InnLength
        {
            get
            {
                if (!IsIp)
                {
                    return 10;
                }
                return 12;
            }
        }

        public override string Title => "Реквизиты";

        protected BaseRequisitesViewModel(IFocusApi focusApi, OrganizationRepository organizationRepository)
        {
            OrganizationRepository = organizationRepository;
            FocusApi = focusApi;
        }

        /// <summary>
        /// Subclasses fill their own fields in InitRequisites, which runs after Organization and
        /// InnValidator are set.
        /// </summary>
        public void Init()
        {
            Organization = OrganizationRepository.Get();
            InnValidator = new InnValidator(Organization.LegalForm, true);
            InitRequisites();
        }

        protected virtual void InitRequisites()
        {
        }

        public void Define(ValidationRules validationRules)
        {
            validationRules.Add(() => Inn, InnValidator);
            // This second rule on Inn reports the subclass-set AllFieldsError whenever it is
            // filled, so a form-wide error is shown on the INN field.
            validationRules.Add(() => Inn, (text) =>
                StringHelpers.IsFilled(AllFieldsError)
                    ? ValidationResult.Error(AllFieldsError)
                    : ValidationResult.Success());
            DefineCustomValidation(validationRules);
        }

        protected virtual void DefineCustomValidation(ValidationRules validationRules)
        {
        }

        public async Task<IActionResult> InnChanged()
        {
            // A lookup is already in flight, so overlapping requests are ignored.
            if (LoadingDataFromFocus)
            {
                return new NoActionResult();
            }
            if (StringHelpers.IsNotFilled(Inn))
            {
                return new NoActionResult();
            }
            // After a successful lookup the INN is remembered. The next change carrying that same
            // value is skipped once, and the marker is cleared so a later change is handled.
            if (Inn == oldSuccessText)
            {
                oldSuccessText = "";
                return new NoActionResult();
            }
            // Auto-fill only happens while the stored organization has no INN yet.
            if (StringHelpers.IsFilled(Organization.Inn) || Inn == null)
            {
                return new NoActionResult();
            }
            // The lookup waits for full length: an IP needs 12 characters and an OOO needs 10.
            if (IsIp && Inn.Length != 12)
            {
                return new NoActionResult();
            }
            if (IsUl && Inn.Length != 10)
            {
                return new NoActionResult();
            }

            var validationResult = validation.Validate(() => Inn);
            // Editing the INN clears a form-wide error, and revalidating everything removes it
            // from every field that showed it.
            if (StringHelpers.IsFilled(AllFieldsError))
            {
                AllFieldsError = "";
                validation.ValidateAll();
            }
            if (validationResult.IsError)
            {
                return new NoActionResult();
            }
            LoadingDataFromFocus = true;
            MobileOrganization organization;
            try
            {
                organization = await FocusApi.GetOrganization(Inn);
            }
            catch (FocusException e)
            {
                return ProcessFocusException(e);
            }
            finally
            {
                // This runs on success and on FocusException alike, so the flag never stays set
                // after the request ends.
                LoadingDataFromFocus = false;
            }

            // The merge is applied to a clone, so Organization itself stays unchanged until a
            // subclass handles the result.
            var organizationAfterFocusMerged = SimpleObjectCopier.Clone(Organization);
            organizationAfterFocusMerged = RequisitesHelpers.Merge(organizationAfterFocusMerged, organization);

            // An empty INN after merging means Focus returned no match, and the user is asked to
            // fill the fields by hand.
            if (string.IsNullOrEmpty(organizationAfterFocusMerged.Inn))
            {
                LoadingDataFromFocus = false;
                return new AlertActionResult("По данному ИНН организации не найдено. Пожалуйста, заполните реквизиты вручную.");
            }
            oldSuccessText = Inn;
            return ProcessFoundOrganization(organizationAfterFocusMerged);
        }

        protected abstract IActionResult ProcessFoundOrganization(Organization organization);
        protected abstract IActionResult ProcessFocusException(FocusException focusException);
    }
}
