/*
 * Requisites screen for entering a missing INN before returning to the letter list. An
 * organization found through Focus replaces the current one. When Focus fails, the typed INN is
 * written onto the existing organization. Save asserts validation, stores the organization and
 * opens the letter list with SkipMyself.
 */
using Kontur.Elba.Mobile.Core.Api.Focus;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
    public class LetterInnFillmissingViewModel : BaseRequisitesViewModel
    {
        public LetterInnFillmissingViewModel(IFocusApi focusApi, OrganizationRepository organizationRepository)
            : base(focusApi, organizationRepository)
        {
        }

        /// <summary>
        /// Enabled only when an INN is entered and no Focus lookup is running.
        /// </summary>
        public bool SaveButtonEnabled => Inn.IsFilled() && !LoadingDataFromFocus;

        protected override IActionResult ProcessFoundOrganization(Organization organization)
        {
            Organization = organization;
            return UI.ActionResults.NoActionResult.Instance;
        }

        protected override IActionResult ProcessFocusException(FocusException focusException)
        {
            Organization.Inn = Inn;
            return UI.ActionResults.NoActionResult.Instance;
        }

        public IActionResult Save()
        {
            // Save runs only after the validation assertion, so the repository does not receive an
            // organization that fails validation.
            validation.AssertValidation();

            OrganizationRepository.Save(Organization);
            return GoToFullscreen<LetterListViewModel>(ScreenHistory.SkipMyself);
        }
    }
}
