/*
 * Keeps the list of unit names for autocomplete as one serialized string array under a single key
 * in application key-value storage. Reads fall back to the standard units while nothing is stored.
 * CreateIndex rebuilds the list from changed document items plus the standard units. UpdateIndex
 * merges changed items into the stored list, or builds it from every document item in the
 * organization scope when nothing is stored yet. DeleteIndex removes one name, and HaveIndex tells
 * a built list from the standard one by its length.
 */
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class UnitNameIndexRepository : IFtsIndex
    {
        /// <summary>
        /// Fallback and seed list; HaveIndex compares against its length of eight.
        /// </summary>
        private static readonly string[] standardUnits = new[] { "кг", "м", "м²", "м³", "пог. м", "услуга", "час.", "шт." };

        private const string UnitNameIndexRepositoryKey = "UnitNameIndexRepository";

        private readonly IApplicationKeyValueStorage applicationKeyValueStorage;
        private readonly IOrganizationScope organizationScope;

        public UnitNameIndexRepository(IApplicationKeyValueStorage applicationKeyValueStorage, IOrganizationScope organizationScope)
        {
            this.applicationKeyValueStorage = applicationKeyValueStorage;
            this.organizationScope = organizationScope;
        }

        /// <summary>
        /// The filter is a case-insensitive substring match applied only to a stored list; with
        /// nothing stored, the standard units come back unfiltered whatever the filter is.
        /// </summary>
        public IEnumerable<string> GetUnitNames(string filter)
        {
            var unitNames = applicationKeyValueStorage.GetStringOrNull(UnitNameIndexRepositoryKey);
            if (unitNames == null)
                return standardUnits;

            var unitNamesArray = unitNames.Deserialize<string[]>();
            if (filter.IsFilled())
                return unitNamesArray.Where(x => x.ToLowerInvariant().Contains(filter.ToLowerInvariant())).ToArray();

            return unitNamesArray;
        }

        public void CreateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            // Names are lowercased before the standard units are appended, so an item unit "Шт."
            // becomes "шт." and Distinct drops the duplicate standard entry; item names come
            // first, ordered by their search index.
            var unitsIndexes = changedDataAdaptedToFts.DocumentItems.Where(x => !string.IsNullOrEmpty(x.UnitNameSearchIndex)).OrderBy(x => x.UnitNameSearchIndex).Select(x => x.UnitName.ToLowerInvariant()).Concat(standardUnits).Distinct().ToArray();
            applicationKeyValueStorage.Save(UnitNameIndexRepositoryKey, unitsIndexes.SerializeToString());
        }

        public void DeleteIndex(string name)
        {
            // The given name is removed from the stored array; with nothing stored, the standard
            // units are the starting list.
            var remaining = GetUnitNames("").Where(x => !string.Equals(x, name, StringComparison.InvariantCultureIgnoreCase)).ToArray();
            applicationKeyValueStorage.Save(UnitNameIndexRepositoryKey, remaining.SerializeToString());
        }

        public void UpdateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts)
        {
            var unitNamesString = applicationKeyValueStorage.GetStringOrNull(UnitNameIndexRepositoryKey);
            if (unitNamesString == null)
            {
                // With nothing stored, the changed data is ignored and the whole organization's
                // items are read; ToArray runs the filtered, sorted query before lowercasing and
                // concatenation happen in memory.
                var markedForDeletion = organizationScope.Select<DocumentItem>().Where(x => x.UnitNameSearchIndex != "" && x.UnitNameSearchIndex != null)
                    .OrderBy(x => x.UnitNameSearchIndex).ToArray().Select(x => x.UnitName.ToLowerInvariant()).Concat(standardUnits).Distinct().ToArray();
                applicationKeyValueStorage.Save(UnitNameIndexRepositoryKey, markedForDeletion.SerializeToString());
                return;
            }
            var unitNamesArray = unitNamesString.Deserialize<string[]>();
            // Changed names, ordered by UnitName, go before the stored ones; standard units are
            // not re-appended, so one removed by DeleteIndex stays removed unless a changed item
            // carries it.
            var substitute = changedDataAdaptedToFts.DocumentItems.Where(x => !string.IsNullOrEmpty(x.UnitNameSearchIndex)).OrderBy(x => x.UnitName).Select(x => x.UnitName.ToLowerInvariant()).Concat(unitNamesArray).ToArray();
            var forAdd = substitute.Distinct().ToArray();
            applicationKeyValueStorage.Save(UnitNameIndexRepositoryKey, forAdd.SerializeToString());
        }

        public bool HaveIndex()
        {
            var totalUnits = GetUnitNames("").Count();
            // Nothing stored gives eight names and false; a stored empty array gives zero and
            // false; any stored list of exactly eight names also gives false.
            return !(totalUnits == standardUnits.Length) && (totalUnits > 0);
        }
    }
}
