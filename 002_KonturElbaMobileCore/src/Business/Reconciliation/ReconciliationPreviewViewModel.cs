/*
 * Shows the page images of one reconciliation act and offers to share it. Init must run first: it
 * looks the act up in the organization scope and throws when the act is gone. LoadDataAsync then
 * waits for a server command on the act, fetches the page streams through the preview cache and
 * sets Loaded. PaginateBucket and GetPaginatorText read those streams, which stay an empty array
 * until loading succeeds.
 */
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using System;
using System.IO;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Business.Reconciliation
{
	public class ReconciliationPreviewViewModel : ElbaViewModel, IAsynchronousModel, IImagesPreviewModel, IInitableModel<Guid>
	{
		private readonly IServer server;
		private readonly IOrganizationScope organizationScope;
		private readonly DocumentPreviewCacheManager documentPreviewCacheManager;

		public ReconciliationPreviewViewModel(IServer server, IOrganizationScope organizationScope, DocumentPreviewCacheManager documentPreviewCacheManager)
		{
			this.server = server;
			this.organizationScope = organizationScope;
			this.documentPreviewCacheManager = documentPreviewCacheManager;
			ImagesStreams = new Stream[0];
		}

		public ReconciliationAct ReconciliationAct { get; private set; }

		public override string Title => "Акт сверки";

		public bool Loaded { get; set; }

		public int StartImageIndex => 0;
		public Stream[] ImagesStreams { get; set; }

		public int CurrentPage { get; set; }

		public bool CanShare { get; set; }

		public void Init(Guid actId)
		{
			CanShare = false;

			ReconciliationAct = organizationScope.GetByIdOrDefault<ReconciliationAct>(actId);
			if (ReconciliationAct == null)
			{
				throw new EntityNotFoundException("Документ был удалён на сервере");
			}			
		}

		public Task<Stream[]> PaginateBucket(int startIndex, int count)
		{
			if (!ImagesStreams.IsEmpty())
			{
				// For example, five streams with startIndex 3 and count 4 give the last two
				// streams; a start past the end gives an empty array.
				return ImagesStreams.Skip(startIndex).Take(count).ToArray().AsTask();
			}

			return new Stream[0].AsTask();
		}

		public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
		{
			// When the caller passes no token, a local source supplies one, so cancelation.Value
			// is usable below.
			CancellationTokenSource cancellationTokenSource = null;
			if (cancelation == null)
			{
				cancellationTokenSource = new CancellationTokenSource();
				cancelation = cancellationTokenSource.Token;
			}

			Loaded = false;
			try
			{
				// Without an act, because Init has not run, nothing is loaded and Loaded stays
				// false.
				if (ReconciliationAct == null) return new NoActionResult();

				// Waits for the server to complete the command for this act before the images are
				// requested.
				await this.server.WaitForCompletion(new DeleteReconciliationActCommand(ReconciliationAct.Id), cancelation.Value);
				ImagesStreams = await documentPreviewCacheManager.GetOrDownloadAndCacheDocumentImage(ReconciliationAct, cancelation.Value);
				Loaded = true;
				return new NoActionResult();
			}
			catch (OperationCanceledException)
			{
				// Only the locally created source is cancelled; a caller's token is left alone.
				if (cancellationTokenSource != null && cancelation.Value.CanBeCanceled)
					cancellationTokenSource.Cancel();
				return new NoActionResult();
			}
			catch (Exception)
			{
				if (cancellationTokenSource != null && cancelation.Value.CanBeCanceled)
					cancellationTokenSource.Cancel();
				// Any other failure closes the screen and shows an alert about a network failure
				// or a deleted document.
				var message = new AlertData
				{
					Title = "Ошибка скачивания изображения",
					Message = "Возможно, прозошёл сбой сети или документ был удалён на сервере"
				};
				return new CloseScreenAndShowAlertResult(message);
			}
		}

		public string GetPaginatorText(int currentPage)
		{
			if (ImagesStreams.Length == 0) return string.Empty;
			// Pages are shown one-based: currentPage 0 with three images gives "1 из 3".
			return string.Format("{0} из {1}", (currentPage + 1), ImagesStreams.Length);
		}

		public IActionResult ShareDocument()
		{
			return GoTo<DocumentShareViewModel, DocumentShareViewModel.InitData>(DocumentShareViewModel.InitData.FromReconciliationActs(ReconciliationAct), ScreenHistory.Push);
		}
	}
}
