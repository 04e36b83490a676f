/*
 * Prepares and sends an e-mail that carries one or more documents. Init loads each document from
 * the organization scope, builds the subject and message body the user sees, and picks the
 * confirmation text. SendInternal later refreshes from the server and refuses to send if any of
 * those documents has gone; otherwise it sends them and refreshes again. Both methods depend on
 * the documents list that Init fills, so Init must run before sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Kontur.Elba.Mobile.Core.Api.Documents;
using Kontur.Elba.Mobile.Core.Api.Exceptions;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class SendDocumentViaEmailViewModel : BaseSendViaEmailViewModel, IInitableModel<BaseSendViaEmailViewModel.InitData>
    {
        /// <summary>
        /// Documents as loaded in Init, in the order of the ids passed in; SendInternal rechecks
        /// exactly these and sends them.
        /// </summary>
        private readonly List<Document> documents = new List<Document>();
        /// <summary>
        /// Confirmation text, chosen in Init by document count and shown only after a successful
        /// send.
        /// </summary>
        private string messageAfterSendEmail;
        private readonly DeadlineService deadlineService;
        private readonly DocumentUpdatedMarker documentUpdatedMarker;

        public SendDocumentViaEmailViewModel([NotNull] OrganizationScope organizationScope,
                                             [NotNull] IDocumentsApi documentsApi,
                                             [NotNull] ILog log,
                                             [NotNull] IDialogs dialogs,
                                             [NotNull] ICurrentPlatformDetector currentPlatformDetector,
                                             [NotNull] OrganizationRepository organizationRepository,
                                             [NotNull] IServer server,
                                             [NotNull] DeadlineService deadlineService,
                                             [NotNull] DocumentUpdatedMarker documentUpdatedMarker,
                                             [NotNull] ContractorRepository contractorRepository)
            : base(organizationScope, documentsApi, log, dialogs, currentPlatformDetector, organizationRepository, server, contractorRepository)
        {
            this.deadlineService = deadlineService;
            this.documentUpdatedMarker = documentUpdatedMarker;
        }

        public void Init(InitData data)
        {
            WithStampsAndSigns = data.WithStampsAndSigns;
            WithQrCode = data.WithQrCode;
            // documentsCount drives every single-versus-many branch below and the wording of the
            // confirmation.
            documentsCount = data.Ids.Length;
            messageAfterSendEmail = documentsCount == 1 ? "Документ отправлен" : "Документы отправлены";
            foreach(var id in data.Ids)
            {
                var doc = organizationScope.GetByIdOrDefault<Document>(id);
                documents.Add(doc);
                var title = doc.GetTitle();
                // Receipt titles keep their capital letter; other titles get a lower-case first
                // letter because in the list line they follow a dash.
                var fullTitle = doc.Type != MobileDocumentType.Receipt ? title.Decapitalize() : title;
                // The document total is the sum of its item sums. Items are materialized with
                // ToArray before summing, and a total of zero or less leaves the amount out of the
                // text.
                var summ = organizationScope.Select<DocumentItem>()
                                            .Where(x => x.DocumentId == doc.Id)
                                            .ToArray()
                                            .Sum(x => x.Sum);
                var summText = summ > 0 ? " на сумму " + summ.FormatMoneyWithCopecksAndSpaces(false, false) + " ₽" : "";
                // With several documents, each one appends a line such as "- счёт №12 от
                // dd.MM.yyyy на сумму …₽\n" to Subject, building the list used in the body. A
                // single document instead replaces Subject with a title line that has no amount.
                Subject = documentsCount != 1
                              ? Subject + $"- {fullTitle} №{doc.Number} от {doc.Date:dd.MM.yyyy}{summText}" + "\n"
                              : $"{title} №{doc.Number} от {doc.Date:dd.MM.yyyy}";
            }
            // The body is built from Subject before Subject is overwritten. One document gives "Во
            // вложении " plus its title line (first letter lowered unless it is a receipt);
            // several documents give the whole list.
            MessageBody = documentsCount == 1 ? "Добрый день!\nВо вложении " + (documents[0].Type == MobileDocumentType.Receipt ? Subject : Subject.Decapitalize()) : "Добрый день!\nВо вложении находятся документы:\n" + Subject;
            // Several documents end up with the generic subject "Документы" once their list has
            // moved into the body.
            Subject = documentsCount == 1 ? Subject : "Документы";
            if(documentsCount == 1)
            {
                // Deadline text is appended only for a single document that has a deadline and is
                // not already marked as expired.
                if((documents[0].Deadline != null) && !documents[0].WasMarkedAsExpired)
                {
                    MessageBody += ". Срок оплаты - " + deadlineService.GetDeadlineText(documents[0].Deadline, DeadlineMode.Notforce) + ".";
                }
            }
            // The contractor comes from the first document; with no documents the id passed is
            // null.
            InitContractor(documents.FirstOrDefault()?.ContractorId);
            InitOrganization();
        }

        protected override async Task<IActionResult> SendInternal(CancellationToken token)
        {
            try
            {
                // Pulling first updates the local scope, so documents deleted on the server are no
                // longer found by GetByIdOrDefault.
                await server.Pull();
                var missingsId = new List<Document>();
                var missings = new StringBuilder();
                foreach(var document in documents)
                {
                    if(organizationScope.GetByIdOrDefault<Document>(document.Id) == null)
                    {
                        missingsId.Add(document);
                        var deletedDocTitle = document.Type != MobileDocumentType.Receipt ? document.GetTitle().Decapitalize() : document.GetTitle();
                        missings.Append($"- {deletedDocTitle} №{document.Number} от {document.Date:dd.MM.yyyy} \n");
                    }
                }
                // Example: one document that was deleted gives the singular alert. Three
                // documents, all deleted, give the plural alert. Three documents with one deleted
                // give an alert listing that one. In each case nothing is sent.
                if((missingsId.Count == 1) && (documents.Count == 1))
                {
                    return new AlertActionResult("Документ удалён на сервере");
                }
                if(missingsId.Count == documents.Count)
                {
                    return new AlertActionResult("Документы удалены на сервере");
                }
                if(missingsId.Any() && (missingsId.Count != documents.Count))
                {
                    return (missingsId.Count == 1)
                               ? new AlertActionResult($"Этот документ удалён на сервере:\n\n{missings}")
                               : new AlertActionResult($"Эти документы удалены на сервере:\n\n{missings}");
                }

                var ids = documents.Select(x => x.Id).ToArray();
                await SendDocumentsAsync(ids, token);

                // After a successful send the documents are flagged as updated and pulled again,
                // so local copies match the server after sending.
                documentUpdatedMarker.SetUpdated();
                await server.Pull();
            }
            catch(Exception ex)
            {
                // Cancellation returns a no-op result instead of an error alert.
                if(ex is TaskCanceledException || ex is OperationCanceledException)
                    return new NoActionResult();
                var apiEx = ex as ApiMobileException;
                if(apiEx != null)
                {
                    // API errors show the text meant for the user; any other error is logged and
                    // shown as a generic send error.
                    return new AlertActionResult(apiEx.UserExceptionText);
                }
                log.Warning("SendDocumentViaEmailViewModel -> Send", ex);
                return new AlertActionResult("Ошибка отправки документа");
            }
            // A cancel that arrives after the calls have completed still prevents the screen from
            // closing.
            if(token.IsCancellationRequested)
                return new NoActionResult();
            return new CloseScreenAndShowAlertResult(messageAfterSendEmail, null, null);
        }
    }
}
