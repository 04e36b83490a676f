/*
 * Drives the organization picker page. The constructor loads the current abonent's organizations
 * oldest first, marks the active one and flags the last entry. Init sets the mode, and SelectItem
 * sends a tap either to an in-app switch or to the first-login flow. Switching to an organization
 * that is not stored locally first pulls data from the server behind a platform-specific loader.
 * Complete then marks cached lists as stale and changes the session, and Output tells the caller
 * whether a switch was completed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Business.Welcome;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.OrganizationSelection
{
	public class OrganizationSelectionViewModel : ElbaViewModel, IInitableModel<OrganizationSelectionViewModel.InputMode>, IModalPage
	{
		private readonly OrganizationSelectionService organizationSelectionService;
		private readonly Database database;
		private readonly UIUpdatedMarker uiUpdatedMarker;
		private readonly ContractorUpdatedMarker contractorUpdatedMarker;
		private readonly DocumentUpdatedMarker documentUpdatedMarker;

		private readonly KdrLineUpdatedMarker kdrLineUpdatedMarker;

		private readonly IServer server;

		private readonly Gateway gateway;
		private readonly DatabaseUpgradeService databaseUpgradeService;
		private readonly ICurrentPlatformDetector currentPlatformDetector;
		private readonly WaitWindowHelper waitWindowHelper;
		private readonly IInstallationHistory installationHistory;
		/// <summary>
		/// Set only by Complete, and returned by Output as the page result.
		/// </summary>
		private bool organizationChanged;
		public override string Title => "Организации";
		public ComboboxDataWrap<OrganizationMini>[] Items { get; private set; }

		/// <summary>
		/// Does nothing until the view assigns a handler; on Android, ChangeOrganization calls it
		/// around the server pull.
		/// </summary>
		public Action<bool> SetLoaderVisibility = value => { };

		public bool LoadingInProgress { get; set; }

		public InputMode Mode { get; private set; }

		public OrganizationSelectionViewModel(
			OrganizationSelectionService organizationSelectionService,
			OrganizationRepository organizationRepository,
			Database database,
			UIUpdatedMarker uiUpdatedMarker,
			ContractorUpdatedMarker contractorUpdatedMarker,
			DocumentUpdatedMarker documentUpdatedMarker,
			KdrLineUpdatedMarker kdrLineUpdatedMarker,
			IServer server,
			Gateway gateway,
			DatabaseUpgradeService databaseUpgradeService,
			ICurrentPlatformDetector currentPlatformDetector,
			WaitWindowHelper waitWindowHelper,
			IInstallationHistory installationHistory
		)
		{
			this.organizationSelectionService = organizationSelectionService;
			this.database = database;
			this.uiUpdatedMarker = uiUpdatedMarker;
			this.contractorUpdatedMarker = contractorUpdatedMarker;
			this.documentUpdatedMarker = documentUpdatedMarker;
			this.kdrLineUpdatedMarker = kdrLineUpdatedMarker;
			this.server = server;
			this.gateway = gateway;
			this.databaseUpgradeService = databaseUpgradeService;
			this.currentPlatformDetector = currentPlatformDetector;
			this.waitWindowHelper = waitWindowHelper;
			this.installationHistory = installationHistory;
			// Null when no organization is stored; in that case no item is marked selected.
			var currentOrganizationId = organizationRepository.Get()?.Id;
			this.Items = this.organizationSelectionService.GetList()
				.OrderBy(x => x.Created)
				.Select(x => new ComboboxDataWrap<OrganizationMini>
				{
					Data = x,
					Selected = x.Id == currentOrganizationId,
				}).ToArray();
			// Last throws if the list is empty, so this page needs at least one organization for
			// the abonent.
			this.Items.Last().LastItem = true;
		}

		public async Task<IActionResult> SelectItem(ComboboxDataWrap<OrganizationMini> item)
		{
			// ForAuthorization has the same value as FirstLogin and takes the same branch; any
			// undefined value throws.
			switch (this.Mode)
			{
				case InputMode.Change:
					return await this.ChangeOrganization(item);
				case InputMode.FirstLogin:
					return this.ChangeOrganizationFirstTime(item);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private IActionResult ChangeOrganizationFirstTime(ComboboxDataWrap<OrganizationMini> item)
		{
			// The session is switched before the local check, so every branch below runs with the
			// new organization already active.
			this.organizationSelectionService.Change(item.Data.Id);
			// The full record is already stored: either the database is upgraded first or the
			// entry screen opens directly, and in both cases the history is reset.
			if (this.database.GetByIdOrDefault<Organization>(item.Data.Id) != null)
			{
				if (this.databaseUpgradeService.NeedToUpgrade())
				{
					return ElbaViewModel.GoTo<DatabaseUpgradeViewModel>(ScreenHistory.Reset);
				}

				return new GoToFullscreenActionResult(this.gateway.GetEntryModel(true), ScreenHistory.Reset, null);
			}

			// This looks at full Organization records, not the mini list. PIN setup comes first
			// when no full record of this abonent is stored or when the installation history asks
			// for it; otherwise the first-login completion page opens directly.
			bool anyOrganizationFromAbonent = this.database.Select<Organization>().Any(x => x.AbonentId == item.Data.AbonentId);
			var initData = new FirstLoginCompleteViewModel.InitData(false, null, null, null, null);
			if (!anyOrganizationFromAbonent || this.installationHistory.RequirePinCodeSetOnNextLogin)
			{
				return ElbaViewModel.GoTo<Requisites.PinCodeFirstSetViewModel, FirstLoginCompleteViewModel.InitData>(
					initData, ScreenHistory.Reset);
			}

			return ElbaViewModel.GoTo<FirstLoginCompleteViewModel, FirstLoginCompleteViewModel.InitData>(initData, ScreenHistory.Reset);
		}

		private async Task<IActionResult> ChangeOrganization(ComboboxDataWrap<OrganizationMini> item)
		{
			// The record is already stored locally, so no server round trip is needed.
			if (this.database.GetByIdOrDefault<Organization>(item.Data.Id) != null)
			{
				return this.Complete(item.Data.Id);
			}

			// Android uses the page's own loader through SetLoaderVisibility and
			// LoadingInProgress, while other platforms use the wait window. The finally block
			// hides the loader even if the pull throws.
			if (this.currentPlatformDetector.GetPlatform() == MobilePlatform.Android)
			{
				this.LoadingInProgress = true;
				this.SetLoaderVisibility(true);
				try
				{
					// If Pull throws, the exception propagates once the loader is hidden; the
					// session is already switched and Complete does not run.
					this.organizationSelectionService.Change(item.Data.Id);
					await server.Pull(null);
				}
				finally
				{
					this.LoadingInProgress = false;
					this.SetLoaderVisibility(false);
				}
				
			}
			else
			{
				await this.waitWindowHelper.Load(async () =>
				{
					this.organizationSelectionService.Change(item.Data.Id);
					await server.Pull(null);
				});
			}
			// Checked again after the pull: if the full record is still not stored, an alert is
			// shown and Complete is skipped.
			if (this.database.GetByIdOrDefault<Organization>(item.Data.Id) == null)
			{
				return new AlertActionResult("Не получилось переключиться");
			}

			return this.Complete(item.Data.Id);
		}

		private IActionResult Complete(Guid organizationId)
		{
			// Flags contractor, document and KdrLine data and the UI for refresh, then switches
			// the session. On the pull path this is the second Change call, so the chat refresh is
			// started twice.
			this.contractorUpdatedMarker.SetUpdated();
			this.documentUpdatedMarker.SetUpdated();
			this.kdrLineUpdatedMarker.SetUpdated();
			this.uiUpdatedMarker.SetNeedToUpdate();
			this.organizationSelectionService.Change(organizationId);
			this.organizationChanged = true;
			return ElbaViewModel.Close();
		}

		public void Init(InputMode data)
		{
			this.Mode = data;
		}

		public object Output()
		{
			return organizationChanged;
		}

		public enum InputMode
		{
			Change,
			FirstLogin,
			ForAuthorization = FirstLogin,
		}
	}
}
