/*
 * Shows one planned payment on a detail screen and handles the actions taken from it. Init, and
 * later ReloadData, read the payment, its contractor and any linked KdrLine from the
 * organization's local scope. The bound properties then format fields of that cached
 * PlannedPayment, so none of them can be read before Init. Actions go through helpers and return
 * action results: status changes and the linked payment get a callback that reloads local data,
 * and deletion calls the API and then pulls from the server before closing. Opening the payment in
 * the browser sets a flag; the screen then calls ReloadDataFromWebIfNeed to pull, reload, and
 * close if the payment is gone.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
	public class PlannedPaymentDetailViewModel : ElbaViewModel, IInitableModel<Guid>
	{
		private readonly OrganizationScope organizationScope;
		private readonly PaymentReferencesProvider paymentReferencesProvider;
		private readonly WaitWindowHelper waitWindowHelper;
		private readonly IPlannedPaymentApi plannedPaymentApi;
		private readonly GoToMoneyHelpers goToMoneyHelpers;
		private readonly OrganizationRepository organizationRepository;
		private readonly PlannedPaymentHelper plannedPaymentHelper;
		private readonly IDialogs dialogs;
		private readonly Synchronization.IServer server;
		private readonly Exceptions.ExceptionsHandler exceptionsHandler;
		private readonly ElbaWebLinkHelper elbaWebLinkHelper;
		private readonly PlatformDetecting.ICurrentPlatformDetector currentPlatformDetector;
		/// <summary>
		/// Holds the line found by PlannedPayment.KDRLineId, or null when there is no id or it is
		/// not in local scope. Null hides the connected-payment block and makes
		/// GoToConnectedPayment do nothing.
		/// </summary>
		private KdrLine kdrLine;

		public override string Title => "Платёжка";
		private PlannedPayment PlannedPayment { get; set; }
		public string ContractorName { get; private set; }

		public string Sum => PlannedPayment.Sum.FormatMoneyWithCoopeksIfHaveAndSpaces();
		/// <summary>
		/// The rate is shown only for Data-type payments; for every other type the value is null.
		/// </summary>
		public string Nds => ShowGeneralDataContainer ? NdsHelpers.GetTitle(PlannedPayment.NdsRate) : null;
		public string Date => PlannedPayment.Date.FormatAsDateAndMonthAndOptionalYearLong();
		public string Status => PlannedPaymentStatusHelpers.GetTitle(PlannedPayment.Status);
		public bool ShowPayButtonForNotPaid => PlannedPayment.Status == MobilePlannedPaymentStatus.NotPaid;
		public bool ShowPayButtonForPaid => PlannedPayment.Status == MobilePlannedPaymentStatus.Paid;
		public string OperationType => paymentReferencesProvider.GetOperationTypeByPlannedPayment(PlannedPayment).Caption;
		public bool ShowConnectedPayment => kdrLine != null;
		public string ConnectedPaymentTitle { get; private set; }
		public string Purpose => PlannedPayment.Purpose;
		/// <summary>
		/// Only Data-type payments show general data and can be edited or deleted here. Other types
		/// show the text that points to the browser instead.
		/// </summary>
		public bool ShowGeneralDataContainer => PlannedPayment.PlannedPaymentType == MobilePlannedPaymentType.Data;
		/// <summary>
		/// Set by GoToPaymentInBrowser and consumed once by ReloadDataFromWebIfNeed.
		/// </summary>
		private bool GoToWeb { get; set; }

		public string BottomHTML
		{
			get
			{
				// Android gets the HTML entity and other platforms get the literal U+00A0
				// character. Either way the short words stay on the same line as the word after
				// them.
				var nbsp = currentPlatformDetector.GetPlatform() == PlatformDetecting.MobilePlatform.Android ? "&nbsp;" : "\u00A0";
				return $"Отредактировать или удалить платёжку на уплату пени и{nbsp}штрафов в{nbsp}бюджет пока можно только в{nbsp}" +
					$"<a href='#'>браузере</a>";
			}
		}

		public bool ShowCantEditText => !ShowGeneralDataContainer;

		public string BudgetPlannedPaymentType => PlannedPayment.BudgetPlannedPaymentInfo?.BudgetPlannedPaymentTypeCaption;

		public string TaxOrContributionTypeCaption => PlannedPayment.BudgetPlannedPaymentInfo?.TaxOrContributionTypeCaption;

		public string Kbk => PlannedPayment.Kbk;

		public string Oktmo => PlannedPayment.BudgetPlannedPaymentInfo?.Oktmo;

		public string Infns => PlannedPayment.BudgetPlannedPaymentInfo?.IfnsCaption;

		public string TaxationType => PlannedPayment.BudgetPlannedPaymentInfo?.TaxationTypeCaption;

		public string PaymentBasisType => PlannedPayment.BudgetPlannedPaymentInfo?.PaymentBasisTypeCaption;

		public string PaymentBasisDateTitle => PlannedPayment.BudgetPlannedPaymentInfo?.PaymentBasisDateTitle;

		/// <summary>
		/// If BudgetPlannedPaymentInfo is null, the null-conditional skips the formatter call and
		/// the property is null.
		/// </summary>
		public string PaymentBasisDate => PlannedPayment.BudgetPlannedPaymentInfo?.PaymentBasisDate
			.FormatDayMonthGenitiveForOnlyCurrentYear();

		public string PaymentBasisNumberTitle => PlannedPayment.BudgetPlannedPaymentInfo?.PaymentBasisNumberTitle;

		public string PaymentBasisNumber => PlannedPayment.BudgetPlannedPaymentInfo?.PaymentBasisNumber;

		public string PaymentBasisPeriod => PlannedPayment.BudgetPlannedPaymentInfo?.PaymentBasisPeriod
			.FormatDayMonthGenitiveForOnlyCurrentYear();

		public string FssCode => PlannedPayment.BudgetPlannedPaymentInfo?.FssCode;

		public string BudgetPlannedPaymentContributionType => PlannedPayment.BudgetPlannedPaymentInfo?.BudgetPlannedPaymentContributionTypeCaption;

		public string TaxDestination => PlannedPayment.BudgetPlannedPaymentInfo?.TaxDestinationCaption;

		public string Pfr => PlannedPayment.BudgetPlannedPaymentInfo?.PfrCaption;

		public bool ShowDeleteButton => ShowGeneralDataContainer;

		public bool CanEdit => ShowGeneralDataContainer;

		/// <summary>
		/// Becomes true when the editor is opened and false again on ReloadData, so the host can
		/// tell a reload is pending.
		/// </summary>
		public bool NeedReloadData { get; private set; }

		public PlannedPaymentDetailViewModel(
			OrganizationScope organizationScope,
			PaymentReferencesProvider paymentReferencesProvider,
			WaitWindowHelper waitWindowHelper,
			IPlannedPaymentApi plannedPaymentApi,
			GoToMoneyHelpers goToMoneyHelpers,
			OrganizationRepository organizationRepository,
			PlannedPaymentHelper plannedPaymentHelper,
			IDialogs dialogs,
			Synchronization.IServer server,
			Exceptions.ExceptionsHandler exceptionsHandler,
			ElbaWebLinkHelper elbaWebLinkHelper,
			PlatformDetecting.ICurrentPlatformDetector currentPlatformDetector)
		{
			this.organizationScope = organizationScope;
			this.paymentReferencesProvider = paymentReferencesProvider;
			this.waitWindowHelper = waitWindowHelper;
			this.plannedPaymentApi = plannedPaymentApi;
			this.goToMoneyHelpers = goToMoneyHelpers;
			this.organizationRepository = organizationRepository;
			this.plannedPaymentHelper = plannedPaymentHelper;
			this.dialogs = dialogs;
			this.server = server;
			this.exceptionsHandler = exceptionsHandler;
			this.elbaWebLinkHelper = elbaWebLinkHelper;
			this.currentPlatformDetector = currentPlatformDetector;
		}

		public void Init(Guid id)
		{
			// ReloadKdrLineData reads PlannedPayment, so the payment must be loaded first.
			ReloadPaymentData(id);
			ReloadKdrLineData();
		}

		private void ReloadPaymentData(Guid id)
		{
			var payment = organizationScope.GetByIdOrDefault<PlannedPayment>(id);	
			// A payment missing from local scope throws EntityNotFoundException.
			// ReloadDataFromWebIfNeed catches this to close the screen.
			PlannedPayment = payment ?? throw new Exceptions.EntityNotFoundException("Платёжка была удалена на сервере");
			// Cleared first so that a reload does not keep an earlier contractor's name when the
			// id is now absent.
			ContractorName = null;
			if (PlannedPayment.ContractorId.HasValue)
			{
				var contractor = organizationScope.GetByIdOrDefault<DomainModel.Contractors.Contractor>(PlannedPayment.ContractorId.Value);
				// A missing contractor leaves ContractorName cleared.
				if (contractor != null)
					ContractorName = contractor.GetShortName();
			}
		}

		private void ReloadKdrLineData()
		{
			if (PlannedPayment.KDRLineId != null)
			{
				kdrLine = organizationScope.GetByIdOrDefault<KdrLine>((Guid)PlannedPayment.KDRLineId);
				if (kdrLine != null)
				{
					// The document type list depends on the form of money, the direction (the
					// negation of IsCredit) and the organization's legal form. Single throws
					// unless exactly one entry has the line's document type code.
					var documentType = paymentReferencesProvider.GetDocumentTypesList(kdrLine.FormOfMoney, !kdrLine.IsCredit, organizationRepository.Get().LegalForm).Single(x => x.Key == kdrLine.KdrDocumentTypeCode);
					// Gives a three-line title: the document type caption, the date, and the sum
					// with copecks.
					ConnectedPaymentTitle = $"{documentType.Caption}\nот {kdrLine.Date.FormatAsDateAndMonthAndOptionalYearLong()}\n{kdrLine.Sum.FormatMoneyWithCopecksAndSpaces()}";
				}
				else
					kdrLine = null;
			}
			else
				kdrLine = null;
		}

		public async Task<IActionResult> Pay()
		{
			return await plannedPaymentHelper.GoToPay(true, new[] { PlannedPayment });
		}

		public IActionResult ChangeStatus()
		{
			plannedPaymentHelper.Log("Смена статуса");
			// Reloads from local scope when the status modal returns, so the status and the
			// buttons reflect the change.
			return GoToModalFullScreen<PlannedPaymentChangeStatusViewModel, Guid>(PlannedPayment.Id, _ => { ReloadData(); });
		}

		public async Task<IActionResult> GoToConnectedPayment()
		{
			if (kdrLine == null)
				return new NoActionResult();
			plannedPaymentHelper.Log("Переход в деньги");
			// Reloads after returning from the money detail, since the linked line may have
			// changed or been removed.
			return await goToMoneyHelpers.GoToDetail(kdrLine, null, _ => { ReloadData(); });
		}

		public void ReloadData()
		{
			NeedReloadData = false;
			// Uses the current Id. If the payment has disappeared locally, this throws
			// EntityNotFoundException.
			ReloadPaymentData(PlannedPayment.Id);
			ReloadKdrLineData();
		}

		public async Task<IActionResult> Delete()
		{
			// When a line is linked, the user chooses whether to delete it too, and each button
			// calls DoDelete with that choice. The alert's result is returned as the action.
			if (PlannedPayment.KDRLineId != null)
			{
				return await dialogs.NewAlert()
					.SetMessage("С этой платёжкой связано списание")
					.SetMainButton(new ButtonForAlert("Удалить списание", async () => await DoDelete(true)), isCancel: true)
					.SetSecondButton(new ButtonForAlert("Оставить списание", async () => await DoDelete(false)))
					.ShowAsync();
			}

			// With no linked line there is nothing to ask, so the request goes out with
			// DeleteKdrLine set to true.
			return await DoDelete(true);
		}

		private async Task<IActionResult> DoDelete(bool delete)
		{
			// Runs inside a wait window. On any exception the handler reports it and the screen
			// stays open; on success the screen closes.
			return await waitWindowHelper.Wait(async () =>
			{
				try
				{
					plannedPaymentHelper.Log("Удалили платёжку");
					await plannedPaymentApi.Delete(new DeletePlannedPaymentRequest()
					{
						DeleteKdrLine = delete,
						ItemIds = new [] { PlannedPayment.Id }
					});
					// Pulling after the delete makes local scope drop the payment before other
					// screens read it.
					await server.Pull();
				}
				catch (Exception e)
				{
					exceptionsHandler.Handle(e);
					return new NoActionResult();
				}
				return Close();
			}, "Удаляем платёжку");
		}
		
		public IActionResult GoToPlannedPaymentEdit()
		{
			// Flags that this screen's data is stale once the editor returns.
			NeedReloadData = true;
			return GoToFullscreen<EditPlannedPaymentViewModel, EditPlannedPaymentViewModel.InitData>(EditPlannedPaymentViewModel.InitData.Edit(PlannedPayment.Id));
		}
		
		public async Task<IActionResult> GoToPaymentInBrowser()
		{
			plannedPaymentHelper.Log("Редактирование в вебе");
			// Marks the trip to the browser so the next ReloadDataFromWebIfNeed call pulls the
			// changes made there.
			GoToWeb = true;
			// The URL is built inside the delegate, so the status and Id are read only when the
			// result runs.
			return new GoToUrlActionResult(async () =>
			{
				// Paid payments open the paid list and any other status opens the unpaid list. The
				// Id is appended after a hash, for example link + "#plannedPaymentId=" + Id.
				var routeFragment = PlannedPayment.Status == MobilePlannedPaymentStatus.Paid ? "name=PaidPlannedPayments" : "name=UnpaidPlannedPayments";
				var link = await elbaWebLinkHelper.Get(routeFragment);
				return link + $"#plannedPaymentId={PlannedPayment.Id}";
			});
		}

		public async Task<IActionResult> ReloadDataFromWebIfNeed()
		{
			// With no browser trip pending there is nothing to refresh. The flag is reset so that
			// one trip causes only one reload.
			if (!GoToWeb)
				return new NoActionResult();
			GoToWeb = false;

			return await waitWindowHelper.Load(async () =>
			{
				// An exception from Pull is outside the try below and so is not caught here.
				await server.Pull();
				try
				{
					ReloadData();
				}
				catch (Exceptions.EntityNotFoundException)
				{
					// The payment was deleted in the browser, so the detail screen closes instead
					// of showing stale data.
					return Close();
				}

				return new NoActionResult();
			});
		}
	}
}
