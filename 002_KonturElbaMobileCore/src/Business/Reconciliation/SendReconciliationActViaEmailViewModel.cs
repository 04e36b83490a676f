/*
 * Prepares and sends one reconciliation act by email on top of the shared send-by-email base. Init
 * takes the act from the init data, fills the subject and body with the act's period and sets up
 * the contractor and organization. SendInternal first pulls from the server to check that the act
 * still exists. It then sends the act and turns cancellation, API errors and other failures into
 * screen results.
 */
using System;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Documents;
using Kontur.Elba.Mobile.Core.Api.Exceptions;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using System.Linq;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;

namespace Kontur.Elba.Mobile.Core.Business.Reconciliation
{
	public class SendReconciliationActViaEmailViewModel : BaseSendViaEmailViewModel, IInitableModel<BaseSendViaEmailViewModel.InitData>
	{
		private ReconciliationAct act;

		protected override string WaitText => "Отправляем акт сверки";

		public SendReconciliationActViaEmailViewModel(OrganizationScope organizationScope, IDocumentsApi documentsApi, ILog log,
			IDialogs dialogs, ICurrentPlatformDetector currentPlatformDetector, OrganizationRepository organizationRepository, IServer server,
			ContractorRepository contractorRepository)
			: base(
				organizationScope, documentsApi, log, dialogs, currentPlatformDetector, organizationRepository, server, contractorRepository)
		{
		}

		public void Init(InitData data)
		{
			this.WithStampsAndSigns = data.WithStampsAndSigns;
			this.WithQrCode = data.WithQrCode;
			var actId = data.Ids?.FirstOrDefault();
			// Exactly one Id is accepted. Null or empty Ids leave actId null, and [a, b] has a
			// length of two, so both throw.
			if (!actId.HasValue || data.Ids.Length > 1) throw new ArgumentOutOfRangeException("multiple act sharing is not yet supported.");

			this.act = organizationScope.GetByIdOrDefault<ReconciliationAct>(actId.Value);
			var model = ReconciliationListBuilder.Build(this.act);
			this.Subject = $"Акт сверки {model.DatePeriodWithYear}";
			this.MessageBody = $"Добрый день, во вложении акт сверки {model.DatePeriodWithYear}";
			this.InitContractor(model.ReconciliationAct.ContractorId);
			this.InitOrganization();
		}

		protected override async Task<IActionResult> SendInternal(CancellationToken token)
		{
			try
			{
				// Syncing first lets an act deleted on the server be caught before sending.
				await this.server.Pull();
				var documentAfterSync = organizationScope.GetByIdOrDefault<ReconciliationAct>(this.act.Id);
				if (documentAfterSync == null) return new AlertActionResult("Этот акт был удалён на сервере");
				// Sends the act held since Init by its Id; the synced copy only proves that the
				// act still exists.
				await this.SendDocumentsAsync(new[] {this.act.Id}, token);
			}
			catch (Exception e)
				when (e is TaskCanceledException || e is OperationCanceledException)
			{
				// Cancellation ends quietly with no action.
				return new NoActionResult();
			}
			catch (ApiMobileException apiMobileException)
			{
				// API errors carry their own user-facing text.
				return new AlertActionResult(apiMobileException.UserExceptionText);
			}
			catch (Exception e)
			{
				this.log.Warning($"SendDocumentViaEmailViewModel -> {nameof(this.Send)}", e);

				return new AlertActionResult("Ошибка отправки документа");
			}

			// If cancellation was requested by the time the send returns, no action follows;
			// otherwise the screen closes with a sent notice.
			return token.IsCancellationRequested
				? (IActionResult) new NoActionResult()
				: new CloseScreenAndShowAlertResult("Документ отправлен");
		}
	}
}
