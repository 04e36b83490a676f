// Stand-in for the app's backend server: the synced entities the app saved, with revisions per type.
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace StubServer
{
	/// <summary>
	/// Rows of one entity type, each kept under its owner (an organization, or a user for
	/// user-scoped rows). Every save or delete gives the row the next revision of this type, so
	/// revisions only grow; a delete keeps the row with Deleted set, so the app learns of it.
	/// </summary>
	public class EntityTable<T> where T : MobileEntity
	{
		private readonly Dictionary<(Guid Owner, Guid Id), T> rows = new Dictionary<(Guid, Guid), T>();
		private long revision;

		public T Save(Guid owner, T row)
		{
			row.Revision = ++revision;
			row.Updated = DateTime.Now.Ticks;
			if (row.Created == default(DateTime))
				row.Created = DateTime.Now;
			rows[(owner, row.Id)] = row;
			return row;
		}

		public T Find(Guid owner, Guid id)
		{
			return rows.TryGetValue((owner, id), out var row) ? row : null;
		}

		/// <summary>Marks the row deleted; an unknown or already deleted row is left as it is.</summary>
		public bool Delete(Guid owner, Guid id)
		{
			var row = Find(owner, id);
			if (row == null || row.Deleted)
				return false;
			row.Deleted = true;
			Save(owner, row);
			return true;
		}

		/// <summary>Every row of the owner, deleted ones included.</summary>
		public IEnumerable<T> All(Guid owner)
		{
			return rows.Where(x => x.Key.Owner == owner).Select(x => x.Value);
		}

		/// <summary>The owner's rows changed after the given revision, oldest first.</summary>
		public T[] Since(Guid owner, long afterRevision)
		{
			return All(owner).Where(x => x.Revision > afterRevision).OrderBy(x => x.Revision).ToArray();
		}
	}

	/// <summary>
	/// The tables of everything the app's save commands send. Organization rows are kept under the
	/// organization id, what's-new states under the user id.
	/// </summary>
	public class Entities
	{
		public EntityTable<MobileDocument> Documents { get; } = new EntityTable<MobileDocument>();
		public EntityTable<MobileDocumentItem> DocumentItems { get; } = new EntityTable<MobileDocumentItem>();
		public EntityTable<MobilePayment> KdrLines { get; } = new EntityTable<MobilePayment>();
		public EntityTable<MobileContractor> Contractors { get; } = new EntityTable<MobileContractor>();
		public EntityTable<MobileBankAccount> BankAccounts { get; } = new EntityTable<MobileBankAccount>();
		public EntityTable<MobileContractorBankAccount> ContractorBankAccounts { get; } = new EntityTable<MobileContractorBankAccount>();
		public EntityTable<MobilePaymentBillRelation> PaymentBillRelations { get; } = new EntityTable<MobilePaymentBillRelation>();
		public EntityTable<MobileGroup> Groups { get; } = new EntityTable<MobileGroup>();
		public EntityTable<MobileGroupMapping> GroupMappings { get; } = new EntityTable<MobileGroupMapping>();
		public EntityTable<MobilePlannedPayment> PlannedPayments { get; } = new EntityTable<MobilePlannedPayment>();
		public EntityTable<MobileReconciliationAct> ReconciliationActs { get; } = new EntityTable<MobileReconciliationAct>();
		public EntityTable<MobileLetter> Letters { get; } = new EntityTable<MobileLetter>();
		public EntityTable<MobileWhatsNewItemState> WhatsNewItemStates { get; } = new EntityTable<MobileWhatsNewItemState>();

		/// <summary>Product names and units the app asked to hide from its hints, per organization.</summary>
		public Dictionary<Guid, HashSet<string>> HiddenProductNames { get; } = new Dictionary<Guid, HashSet<string>>();
		public Dictionary<Guid, HashSet<string>> HiddenUnitNames { get; } = new Dictionary<Guid, HashSet<string>>();

		/// <summary>
		/// Stores the document and its items; items the document had before and no longer has are
		/// deleted.
		/// </summary>
		public void SaveDocument(Guid organizationId, MobileDocument document, MobileDocumentItem[] items)
		{
			document.OrganizationId = organizationId;
			Documents.Save(organizationId, document);
			items = items ?? new MobileDocumentItem[0];
			var keptIds = new HashSet<Guid>(items.Select(x => x.Id));
			foreach (var stale in DocumentItems.All(organizationId).Where(x => x.DocumentId == document.Id && !x.Deleted && !keptIds.Contains(x.Id)).ToArray())
				DocumentItems.Delete(organizationId, stale.Id);
			foreach (var item in items)
			{
				item.OrganizationId = organizationId;
				item.DocumentId = document.Id;
				DocumentItems.Save(organizationId, item);
			}
		}

		public void DeleteDocument(Guid organizationId, Guid documentId)
		{
			Documents.Delete(organizationId, documentId);
			foreach (var item in DocumentItems.All(organizationId).Where(x => x.DocumentId == documentId && !x.Deleted).ToArray())
				DocumentItems.Delete(organizationId, item.Id);
		}

		/// <summary>
		/// One mapping per contractor: an existing one gets the new group, otherwise a mapping is
		/// created.
		/// </summary>
		public void SaveContractorGroupMapping(Guid organizationId, Guid entityId, Guid? groupId)
		{
			var mapping = GroupMappings.All(organizationId)
				.FirstOrDefault(x => x.Type == MobileGroupType.Contractor && x.EntityId == entityId && !x.Deleted);
			if (mapping == null)
				mapping = new MobileGroupMapping
				{
					Id = Guid.NewGuid(),
					OrganizationId = organizationId,
					Type = MobileGroupType.Contractor,
					EntityId = entityId
				};
			mapping.GroupId = groupId;
			GroupMappings.Save(organizationId, mapping);
		}

		/// <summary>
		/// A state for a what's-new item the user already has replaces that row's values; the row
		/// keeps its id.
		/// </summary>
		public void SaveWhatsNewItemState(Guid userId, MobileWhatsNewItemState state)
		{
			var existing = WhatsNewItemStates.All(userId).FirstOrDefault(x => x.WhatsNewId == state.WhatsNewId && !x.Deleted);
			if (existing != null)
			{
				existing.IsRead = state.IsRead;
				WhatsNewItemStates.Save(userId, existing);
				return;
			}
			state.UserId = userId;
			if (state.Id == Guid.Empty)
				state.Id = Guid.NewGuid();
			WhatsNewItemStates.Save(userId, state);
		}

		public void MarkLetterRead(Guid organizationId, Guid letterId)
		{
			var letter = Letters.Find(organizationId, letterId);
			if (letter == null || letter.Deleted)
				return;
			letter.Read = true;
			Letters.Save(organizationId, letter);
		}

		public static void AddTo(Dictionary<Guid, HashSet<string>> sets, Guid organizationId, string value)
		{
			if (!sets.TryGetValue(organizationId, out var set))
				sets[organizationId] = set = new HashSet<string>();
			set.Add(value ?? "");
		}
	}
}
