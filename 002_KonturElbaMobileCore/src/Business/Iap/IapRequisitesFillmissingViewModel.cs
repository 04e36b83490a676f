/*
 * Modal page view model that has the user fill in missing organization requisites and then saves
 * them. It is built on BaseRequisitesViewModel: it seeds Inn from the current Organization. When
 * the base reports a found organization, that organization replaces the current one; on a
 * FocusException, the typed Inn is kept on the existing one. Validation adds Kpp rules for Ul and
 * Russian-letter name rules for Ip. Save trims the required fields, asserts validation, persists
 * through OrganizationRepository and closes the page. Output then reports whether that save
 * happened.
 */
using Kontur.Elba.Mobile.Core.Api.Focus;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.Validators;

namespace Kontur.Elba.Mobile.Core.Business.Iap
{
    public class IapRequisitesFillmissingViewModel : BaseRequisitesViewModel, IModalPage
    {
        /// <summary>
        /// Becomes true only after Save gets past validation and the repository call, so Output
        /// returns false when the page is dismissed without saving.
        /// </summary>
        private bool result;

        public override string Title
        {
            get { return "Укажите реквизиты"; }
        }

        public bool SaveButtonEnabled
        {
            get { return Inn.IsFilled() && IapRequisitesHelper.IsRequiredRequisitesFilled(Organization) && !LoadingDataFromFocus; }
        }

        public IapRequisitesFillmissingViewModel(IFocusApi focusApi, OrganizationRepository organizationRepository)
            : base(focusApi, organizationRepository)
        {
        }

        protected override void InitRequisites()
        {
            Inn = Organization.Inn;
        }

        protected override IActionResult ProcessFocusException(FocusException focusException)
        {
            // Copies the typed Inn onto the organization even though the lookup failed, so the
            // value is not lost and is saved later.
            Organization.Inn = Inn;
            return NoActionResult.Instance;
        }

        protected override IActionResult ProcessFoundOrganization(Organization organization)
        {
            // Swaps the whole object, so fields edited on the previous Organization instance are
            // not carried over.
            Organization = organization;
            return NoActionResult.Instance;
        }

        protected override void DefineCustomValidation(ValidationRules validationRules)
        {
            if (IsUl)
            {
                validationRules.Add(() => Organization.Kpp, new InRangeSymbolsCountValidator(new[] {0, 9}, "КПП должен состоять из 9 цифр"));
            }
            else if (IsIp)
            {
                validationRules.Add(() => Organization.Name, new OnlyRussianCharactersValidator("Имя должно состоять только из букв русского алфавита"));
                validationRules.Add(() => Organization.Surname, new OnlyRussianCharactersValidator("Фамилия должна состоять только из букв русского алфавита"));
                validationRules.Add(() => Organization.Patronymic, new OnlyRussianCharactersValidator("Отчество должно состоять только из букв русского алфавита"));
            }
        }

        public IActionResult Save()
        {
            // Trimming runs before validation, so the rules and the repository both see the
            // trimmed values.
            IapRequisitesHelper.TrimRequieredOrganizationFields(Organization);
            validation.AssertValidation();
            OrganizationRepository.Save(Organization);
            result = true;
            return ElbaViewModel.Close();
        }

        public object Output()
        {
            return result;
        }
    }
}
