/*
 * Backs a screen that shows one contact of a contractor and turns user actions into results. Those
 * actions are composing an email, a call-or-copy menu for a phone number, a full-screen modal
 * editor, and a confirmed deletion. All of them rely on the Contractor and Contact state held by
 * the base view model. Editing re-runs Init with the same ids when the editor reports a change,
 * and deletion closes the screen.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class DetailContractorContactViewModel : BaseContractorContactViewModel
    {
        private readonly IClipboard clipboard;

        /// <summary>
        /// Null when no contact is loaded; otherwise the contact's phones as clickable strings.
        /// </summary>
        public ClickableString[] PhoneLinks => Contact?.GetPhones();

        public DetailContractorContactViewModel(
            OrganizationScope organizationScope,
            ContractorRepository contractorRepository,
            IDialogs dialogs,
            IClipboard clipboard) : base(organizationScope, contractorRepository, dialogs)
        {
            this.clipboard = clipboard;
        }

        public IActionResult SendEmail()
        {
            return new SendEmailResult(Contact.Email);
        }

        /// <summary>
        /// When phone is null, both menu items fall back to the contact's main phone. The fallback
        /// is read when an item is chosen, not when the menu is built. On iOS the menu also offers
        /// a cancel option.
        /// </summary>
        public Task<IActionResult> CallPhone(string phone = null)
        {
            return dialogs.NewMenu()
                          .AddButton(new MenuItem("Позвонить", () => new CallPhoneActionResult(phone ?? Contact.Phone)))
                          .AddButton(new MenuItem("Скопировать номер", () => { clipboard.PutString(phone ?? Contact.Phone); }))
                          .SetCancelableWhenOsIs(MobilePlatform.Ios)
                          .ShowAsync();
        }

        public IActionResult EditContact()
        {
            // The editor gets the contractor id and the optional contact id, so a null contact id
            // is passed through when no contact is loaded.
            return ElbaViewModel.GoToModalFullScreen<EditContractorContactViewModel, (Guid, Guid?)>((Contractor.Id, Contact?.Id),
                                                                                                   changed =>
                                                                                                   {
                                                                                                       // The callback value is cast straight to bool, so a
                                                                                                       // non-boolean result would throw here.
                                                                                                       if ((bool)changed)
                                                                                                       {
                                                                                                           Init((Contractor.Id, Contact?.Id));
                                                                                                       }
                                                                                                   });
        }

        public async Task<IActionResult> DeleteContact()
        {
            return await dialogs.NewAlert()
                                .SetTitle("Удалить контакт?")
                                .AsMenuWhenIos(true)
                                .SetMainButton(new ButtonForAlert("Удалить",
                                                                  () =>
                                                                  {
                                                                      // Runs only from the confirming button's handler, so
                                                                      // nothing is deleted until the user confirms. The
                                                                      // screen then closes because it showed the deleted
                                                                      // contact.
                                                                      contractorRepository.DeleteContact(Contractor, Contact);
                                                                      return Close();
                                                                  }), true)
                                .ShowAsync();
        }
    }
}
