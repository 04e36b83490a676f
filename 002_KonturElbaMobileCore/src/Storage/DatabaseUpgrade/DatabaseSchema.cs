/*
 * Describes the database schema in two forms. The actual form is built from the entity types in
 * the container, and the persisted form is a snapshot of it kept in file key-value storage. A
 * separate stored flag records whether the database needs an upgrade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using SimpleContainer;

namespace Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade
{
    public class DatabaseSchema : IDatabaseSchema
    {
        public DatabaseSchema(IContainer container, IFileKeyValueStorage fileKeyValueStorage)
        {
            this.fileKeyValueStorage = fileKeyValueStorage;
            // Types are resolved once, at construction. A type that implements more than one of
            // the base interfaces is listed once for each, because no Distinct is applied.
            entityTypes = entityBaseTypes.SelectMany(container.GetImplementationsOf).ToArray();
        }

        public TableSchema[] GetActualTableSchemas()
        {
            // Abstract types get no table schema.
            return entityTypes
                .Where(x => !x.GetTypeInfo().IsAbstract)
                .Select(TableSchema.Create)
                .ToArray();
        }
        
        public TableSchema[] GetPersistedTableSchemas()
        {
            // When no snapshot has been saved yet, the result is an empty array.
            return fileKeyValueStorage.GetOrNull<TableSchema[]>(databaseSchemeSnapshotKey)
                    ?? new TableSchema[0];
        }

        public void PersistTableSchemas()
        {
            // The snapshot is whatever the current types produce at the time of the call.
            fileKeyValueStorage.Save(databaseSchemeSnapshotKey, GetActualTableSchemas());
        }

        public bool NeedUpgradeDatabase()
        {
            return fileKeyValueStorage.GetOrNull<bool>(needToUpgradeDatabaseKey);
        }
        
        public void SetNeedUpgradeDatabase(bool value)
        {
            fileKeyValueStorage.Save(needToUpgradeDatabaseKey, value);
        }

        private static readonly Type[] entityBaseTypes = {typeof(IEntity), typeof(IFulltextEntity), typeof(IAggregation)};
        private const string databaseSchemeSnapshotKey = "databaseSchemeSnapshot";
        private const string needToUpgradeDatabaseKey = "needToUpgradeDatabase";
        private readonly IEnumerable<Type> entityTypes;
        private readonly IFileKeyValueStorage fileKeyValueStorage;
    }
}
