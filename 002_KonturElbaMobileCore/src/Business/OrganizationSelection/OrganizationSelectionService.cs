/*
 * Keeps the stored list of the current abonent's organizations in step with the server and
 * switches the session to a chosen organization. UpdateListFromServer saves every organization the
 * server returns and then deletes the local ones the server no longer lists. GetList reads back
 * only the organizations whose AbonentId matches the abonent context. Change updates the session
 * and starts a background refresh of chat messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Api.Organizations;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Storage;
using SimpleContainer.Attributes;
using K = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.OrganizationSelection
{
	public class OrganizationSelectionService
	{
		private readonly Database database;
		private readonly IAbonentContext abonentContext;
		private readonly Session session;
		private readonly IOrganizationApi organizationApi;
		private readonly Lazy<ChatBackgroundMessagesUpdater> messagesUpdater;

		public OrganizationSelectionService(Database database,
			IAbonentContext abonentContext,
			Session session,
			IOrganizationApi organizationApi,
			Lazy<ChatBackgroundMessagesUpdater> messagesUpdater)
		{
			this.database = database;
			this.abonentContext = abonentContext;
			this.session = session;
			this.organizationApi = organizationApi;
			this.messagesUpdater = messagesUpdater;
		}

		public bool HaveManyOrganizations()
		{
			return this.GetList().Length > 1;
		}

		public async Task UpdateListFromServer()
		{
			K::MobileOrganizationMini[] organizationsFromServer = await organizationApi.GetOrganizations();

			foreach (K::MobileOrganizationMini item in organizationsFromServer)
			{
				database.Save(Converter.ToLocal(item));
			}

			IEnumerable<Guid> serverOrganizationsId = organizationsFromServer.Select(x => x.Id);
			// Runs after the saves, so the freshly saved list is compared with the server IDs. An
			// empty server response removes every local organization of this abonent.
			OrganizationMini[] organizationsForRemove = GetList().Where(x => !serverOrganizationsId.Contains(x.Id)).ToArray();
			foreach (OrganizationMini item in organizationsForRemove)
			{
				database.Delete(item);
			}
		}

		public OrganizationMini[] GetList()
		{
			Guid? abonentId = abonentContext.GetOrDefault();
			return database.Select<OrganizationMini>()
				.Where(x => x.AbonentId == abonentId)
				.ToArray();
		}

		public void Change(Guid organizationId)
		{
			session.ChangerOganizationId(organizationId);
			// Not awaited: Change returns as soon as the session is switched, and the message
			// refresh continues in the background.
			this.messagesUpdater.Value.UpdateMessagesAsync(false).RunInBackground().FireAndForget();
		}
	}
}
