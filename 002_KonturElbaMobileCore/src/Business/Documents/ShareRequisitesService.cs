/*
 * Lets the user share an organization's requisites, either as a link from the requisites API or as
 * plain text built locally. Share shows a two-item menu, and each item starts its own wait window.
 * The text path writes labelled requisites taken from the organization, then the open rouble bank
 * accounts from the supplied view data. Both paths hand the result to a text share titled with the
 * organization's formatted name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Kontur.Elba.Mobile.Core.Api.Requisites;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class ShareRequisitesService
    {
        /// <summary>
        /// The same wait text is used by both sharing paths.
        /// </summary>
        private const string waitWindowsTitle = "Готовим реквизитку";
        private readonly IDialogs dialogs;
        private readonly IRequisitesApi requisitesApi;

        public ShareRequisitesService([NotNull] IDialogs dialogs,
                                      [NotNull] IRequisitesApi requisitesApi)
        {
            this.dialogs = dialogs;
            this.requisitesApi = requisitesApi;
        }

        /// <summary>
        /// Returns whatever result the chosen item produces; SetCancelableWhenOsIs with iOS ties
        /// the menu's cancel behaviour to the platform.
        /// </summary>
        public async Task<IActionResult> Share(Organization organization, BankAccountViewData[] bankAccountsView)
        {
            return await dialogs.NewMenu()
                                .SetTitle("Поделиться реквизитом")
                                .AddButtons(new MenuItem("Отправить реквизитку", () => ShareRequisites(organization)),
                                            new MenuItem("Отправить текстом", () => ShareRequisitesViaText(organization, bankAccountsView)))
                                .SetCancelableWhenOsIs(MobilePlatform.Ios)
                                .ShowAsync();
        }

        private Task<IActionResult> ShareRequisitesViaText(Organization organization, BankAccountViewData[] bankAccountsView)
        {
            return dialogs.NewWaitWindow()
                          .SetWaitText(waitWindowsTitle)
                          .SetAction(async cancelationToken =>
                                         {
                                             var name = OrganizationHelpers.FormatName(organization);
                                             var actionName = $"Реквизиты {name}";
                                             var requisites = new StringBuilder();
                                             // The text starts with the name and an empty line,
                                             // followed by one "Label: value" line per requisite.
                                             requisites = requisites.AppendLine(name).AppendLine();
                                             foreach(var requisite in GetRequisites(organization))
                                             {
                                                 // GetRequisites already drops empty values; IsFilled
                                                 // checks the value again and also checks the key,
                                                 // since the OGRN label comes from a helper.
                                                 if (requisite.Value.IsFilled() && requisite.Key.IsFilled())
                                                     requisites = requisites.AppendFormat("{0}: {1}\r\n", requisite.Key, requisite.Value);
                                             }
                                             // Only open accounts in roubles (code "RUB") are
                                             // listed; closed accounts and accounts in other
                                             // currencies are left out.
                                             var ruBankAccounts = bankAccountsView.Where(x => !x.BankAccount.Closed && x.BankAccount.CurrencyCharCode == "RUB").ToArray();
                                             foreach(var bankAccount in ruBankAccounts)
                                             {
                                                 // Each account block starts with an empty line and
                                                 // lists account number, BIK, bank name and
                                                 // correspondent account. AppendLine uses
                                                 // Environment.NewLine, while the formatted lines end
                                                 // in \r\n.
                                                 requisites = requisites.AppendLine();
                                                 requisites = requisites.AppendLine("Р/с:")
                                                                        .AppendLine(bankAccount.BankAccount.AccountNumber);
                                                 requisites = requisites.AppendFormat("БИК: {0}\r\n", bankAccount.BankAccount.Bik)
                                                                        .AppendLine(bankAccount.BankAccount.BankName)
                                                                        .AppendFormat("к/с: {0}\r\n", bankAccount.BankAccount.CorrAccount);
                                             }
                                             // No asynchronous work happens here; Task.FromResult
                                             // only satisfies the async lambda. The email is left
                                             // empty.
                                             return await Task.FromResult(ShareResult.ShareText(requisites.ToString(), new[] { actionName }, ""));
                                         })
                          .ShowAsync();
        }

        private Task<IActionResult> ShareRequisites(Organization organization)
        {
            return dialogs.NewWaitWindow()
                          .SetWaitText(waitWindowsTitle)
                          .SetAction(
                                     async () =>
                                         {
                                             // This action takes no cancellation token, so the
                                             // link request is not tied to cancelling the wait
                                             // window.
                                             var requisitessUrl = await requisitesApi.GetRequisitesLink();
                                             var name = OrganizationHelpers.FormatName(organization);
                                             var actionName = $"Реквизиты {name}";
                                             return ShareResult.ShareText("Реквизиты " + name + " доступны по ссылке:\n" + requisitessUrl, new[] { actionName }, "");
                                         })
                          .ShowAsync();
        }

        private Dictionary<string, string> GetRequisites(Organization organization)
        {
            // The collection initializer calls Add, so a duplicate key throws; the OGRN label from
            // GetOgrnTitle must differ from the fixed labels. Entries with null or empty values
            // are dropped before the dictionary is built.
            var temp = new Dictionary<string, string>
                {
                    { "Директор", FioHelpers.Format(organization.BossFullname) },
                    { "Телефон", organization.Phone },
                    { "Фактический адрес", organization.BusinessAddress },
                    { "Сайт", organization.WebsiteUrl },
                    { "Свидетельство о гос. регистрации", organization.IpCertificateOfStateRegistration },
                    { "ИНН", organization.Inn },
                    { "КПП", organization.Kpp },
                    { OrganizationHelpers.GetOgrnTitle(organization), organization.Ogrn }
                }.Where(x => !string.IsNullOrEmpty(x.Value));

            return temp.ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
