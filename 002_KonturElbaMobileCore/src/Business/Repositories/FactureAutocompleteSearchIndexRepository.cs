/*
 * Keeps a full-text index of product names taken from document items, with each row flagged by
 * whether its document is outcoming, and serves autocomplete lookups from it. GetList queries both
 * flags and merges the results, giving the requested side priority. All writes end in InsertFts,
 * which looks up each item's document to learn its direction and inserts each name at most once.
 * UpdateIndexInner first deletes existing rows with the same names and direction, and only then
 * reinserts them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.FullText;

namespace Kontur.Elba.Mobile.Core.Business.Repositories
{
	public class FactureAutocompleteSearchIndexRepository : IFtsIndex
	{
		private readonly FullTextSearchStore<FactureFTSIndex> factureFtsIndex;
		private readonly IOrganizationContext organizationContext;
		private readonly OrganizationScope organizationScope;

		public FactureAutocompleteSearchIndexRepository(
			FullTextSearchStore<FactureFTSIndex> factureFtsIndex,
			IOrganizationContext organizationContext,
			OrganizationScope organizationScope)
		{
			this.factureFtsIndex = factureFtsIndex;
			this.organizationContext = organizationContext;
			this.organizationScope = organizationScope;
		}

		public IEnumerable<FactureFTSIndex> GetList(string searchText, bool isOutcoming)
		{
			var commandParameters = new[]
			{
				new CommandParameter(nameof(FactureFTSIndex.OrganizationId),
					organizationContext.GetOrDefault(), "="),
			};

			// searchResults holds rows flagged "0" and incomingResults holds rows flagged "1".
			// Both limit arguments are 100 when the search text is empty and -1 when it is filled.
			var searchResults = factureFtsIndex
				.FindItemsByFulltext(searchText, $"{nameof(FactureFTSIndex.Name)} ASC",
					searchText.IsFilled() ? -1 : 100,
					commandParameters.Append(new CommandParameter(nameof(FactureFTSIndex.IsOutcomingDoc), "0")).ToArray())
				.ToArray();
			var incomingResults = factureFtsIndex
				.FindItemsByFulltext(searchText, $"{nameof(FactureFTSIndex.Name)} ASC",
					searchText.IsFilled() ? -1 : 100,
					commandParameters.Append(new CommandParameter(nameof(FactureFTSIndex.IsOutcomingDoc), "1")).ToArray())
				.ToArray();

			if (isOutcoming)
			{
				// Rows flagged "1" come first. A flagged-"0" row is dropped when its name is
				// already present, and the remaining ones get a null Price. Example: "1" has Chair
				// and "0" has Chair and Desk, which gives Chair with its price and Desk without
				// one.
				var outcomingDataNames = incomingResults.Select(x => x.Name).ToArray();
				var result = incomingResults.Concat(searchResults
						.Where(x => !outcomingDataNames
							.Contains(x.Name))
						.Select(x =>
						{
							x.Price = null;

							return x;
						}))
					.ToArray();

				return result.OrderBy(x => x.Name);
			}
			else
			{
				// This branch mirrors the one above with the sides swapped: rows flagged "0" keep
				// their prices and win on duplicate names.
				var incomingDataNames = searchResults.Select(x => x.Name).ToArray();
				var result = searchResults.Concat(incomingResults
						.Where(x => !incomingDataNames.Contains(x.Name))
						.Select(x =>
						{
							x.Price = null;

							return x;
						}))
					.ToArray();

				return result.OrderBy(x => x.Name);
			}
		}

		/// <summary>
		/// No rows are deleted first, so existing rows with the same names stay in place.
		/// </summary>
		public void CreateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
		{
			InsertFts(changedDataAdaptedToFts);
		}

		public void UpdateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
		{
			if (changedDataAdaptedToFts == null)
				return;

			// Maps each referenced document Id to its direction. Items whose document is missing
			// from organizationScope appear in neither outData nor inData and are skipped.
			var docs = organizationScope.SelectByIdArray<Document>(changedDataAdaptedToFts
					.DocumentItems.EmptyIfNull()
					.Select(x => x.DocumentId)
					.Distinct()
					.ToArray())
				.ToDictionary(x => x.Id, x => DocumentHelpers.IsOutcoming(x.Type));

			var outData = changedDataAdaptedToFts.DocumentItems
				.Where(x => docs.ContainsKey(x.DocumentId) && docs[x.DocumentId])
				.ToArray();

			var inData = changedDataAdaptedToFts.DocumentItems
				.Where(x => docs.ContainsKey(x.DocumentId) && !docs[x.DocumentId])
				.ToArray();


			UpdateIndexInner(outData, true);
			UpdateIndexInner(inData, false);
		}

		public bool HaveIndex()
		{
			return factureFtsIndex.HaveAny();
		}

		/// <summary>
		/// The delete matches on Name alone, with no direction filter.
		/// </summary>
		public void DeleteIndex(string name)
		{
			factureFtsIndex.Delete(nameof(FactureFTSIndex.Name), name);
		}

		public void UpdateIndex(DocumentItem[] indexMap, bool isOutcoming)
		{
			if (indexMap == null)
				return;
			UpdateIndexInner(indexMap, isOutcoming);
		}

		/// <summary>
		/// A flat copy of one document item together with the direction of its document.
		/// </summary>
		private class DocumentAndItemsBlock
		{
			public Guid Id { get; set; }
			public Guid OrganizationId { get; set; }
			public string ProductName { get; set; }
			public string UnitName { get; set; }
			public decimal Price { get; set; }
			public bool IsOutcomingDoc { get; set; }
		}

		private void UpdateIndexInner(DocumentItem[] indexMap, bool isOutcoming)
		{
            foreach (var documentItem in indexMap)
            {
                // Removing the old rows for each name in this direction keeps the reinsertion
                // below from duplicating them.
                factureFtsIndex.Delete(
                    nameof(FactureFTSIndex.Name),
                    documentItem.ProductName,
                    new CommandParameter(
                        nameof(FactureFTSIndex.IsOutcomingDoc),
                        isOutcoming ? "1" : "0"));
            }

			// Documents is empty, so InsertFts takes directions from organizationScope. If that
			// scope holds no documents, nothing is inserted.
			InsertFts(new ChangedDataAdaptedToFTS
			{
				DocumentItems = indexMap,
				Documents = new Document[0]
			});
		}

		private void InsertFts(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
		{
			// Gathers document Ids from Documents, from the keys of DocumentItemsForDocuments and
			// from the items themselves, then removes duplicates.
			var documentIds = changedDataAdaptedToFts.Documents.EmptyIfNull()
					.Select(x => x.Id)
					.Concat(changedDataAdaptedToFts.DocumentItemsForDocuments.EmptyIfNull()
						.Select(x => x.Key).Concat(changedDataAdaptedToFts.DocumentItems.EmptyIfNull()
							.Select(x => x.DocumentId)))
					.Distinct()
					.ToArray();

			IEnumerable<Document> documents;
			// When the organization scope holds any documents, they are loaded by Id from it.
			// Otherwise only the passed-in Documents are used.
			if (organizationScope.Select<Document>().Count() != 0)
				documents = organizationScope.SelectByIdArray<Document>(documentIds);
			else
				documents = changedDataAdaptedToFts.Documents.EmptyIfNull();

			// Despite its name, this dictionary maps each document Id to whether the document is
			// outcoming.
			var documentsIsIncomingDictionary = documents
				.ToDictionary(x => x.Id, x => DocumentHelpers.IsOutcoming(x.Type));

			// Items with an unresolved document are dropped. Sorting by RemoteRevision descending
			// means the highest-revision item of a name is inserted, and later duplicates are
			// skipped.
			var allBlocks = changedDataAdaptedToFts.DocumentItems
				.Where(x => documentsIsIncomingDictionary.Keys.Contains(x.DocumentId))
				.OrderByDescending(x => x.RemoteRevision).Select(x => new DocumentAndItemsBlock
				{
					Id = x.Id,
					OrganizationId = x.OrganizationId,
					Price = x.Price,
					IsOutcomingDoc = documentsIsIncomingDictionary[x.DocumentId],
					ProductName = x.ProductName,
					UnitName = x.UnitName
				}).ToArray();


			// usedNames is shared by both passes, so a name is inserted at most once across both
			// directions.
			var usedNames = new List<string>();

			// The true pass runs first, so outcoming items claim names before the others. A name
			// found in both directions is stored only with flag "1".
			foreach (var isIncoming in new[] { true, false })
			{
				foreach (var documentAndItemsBlock in allBlocks.Where(x => x.IsOutcomingDoc == isIncoming))
				{
					// Empty names are skipped, and names are matched case-sensitively.
					if (documentAndItemsBlock.ProductName.IsFilled() && !usedNames.Contains(documentAndItemsBlock.ProductName))
					{
						usedNames.Add(documentAndItemsBlock.ProductName);
						// SearchText holds the trimmed, lower-cased product name.
						factureFtsIndex.InsertInFullTextTable(
							new CommandParameter(nameof(FactureFTSIndex.Id),
								documentAndItemsBlock.Id),
							new CommandParameter(nameof(FactureFTSIndex.OrganizationId),
								documentAndItemsBlock.OrganizationId),
							new CommandParameter(nameof(FactureFTSIndex.Name),
								documentAndItemsBlock.ProductName),
							new CommandParameter(nameof(FactureFTSIndex.UnitName),
								documentAndItemsBlock.UnitName),
							new CommandParameter(nameof(FactureFTSIndex.Price),
								documentAndItemsBlock.Price),
							new CommandParameter(nameof(FactureFTSIndex.IsOutcomingDoc),
								documentAndItemsBlock.IsOutcomingDoc ? "1" : "0"),
							new CommandParameter(nameof(FactureFTSIndex.SearchText),
								documentAndItemsBlock.ProductName.TrimSafe().ToLowerInvariant())
						);
					}
				}
			}
		}
	}
}
