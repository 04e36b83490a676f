/*
 * Brings the local SQLite database up to date with the current code. The table schemas built from
 * the code are compared with the saved ones, and the changed tables are recreated. Migrations
 * whose class names are not yet in the file storage list are then run, and full-text indexes that
 * do not exist are built. NeedToUpgrade reports whether any table or migration is pending. Upgrade
 * does the work but does not save the new schemas, so PersistSchema or SetDBAsUpgraded has to
 * follow, or the same tables still count as changed. The applied-migration names are kept in file
 * storage, apart from the database they describe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.Storage.FullText;
using SimpleContainer;


namespace Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade
{
    public class DatabaseUpgradeService : IDatabaseUpgradeService
    {
        /// <summary>
        /// Compares schemas by TypeName only, so Except and Distinct treat two schemas for the same
        /// table as equal even when their fields differ.
        /// </summary>
        private static readonly IEqualityComparer<TableSchema> tableNameComparer = Compare.By<TableSchema, string>(c => c.TypeName);
        private readonly IFileKeyValueStorage fileStorage;
        private readonly ISQLite sqLite;
        private readonly IDatabaseSchema databaseSchema;
        private readonly IContainer container;
        private readonly ILog log;
        private readonly Func<Type, IFullTextSearchStore> fullTextSearchStoreFactory;
        private readonly IEnumerable<IMigration> migrations;
        private readonly IEnumerable<IFtsIndex> ftsIndexes;
        private readonly IDatabase database;
        private const string appliedMigrationsKey = "AppliedMigrations";

        public DatabaseUpgradeService(
            ISQLite sqLite,
            IDatabaseSchema databaseSchema,
            IContainer container,
            ILog log,
            Func<Type, IFullTextSearchStore> fullTextSearchStoreFactory,
            IEnumerable<IMigration> migrations,
            IFileKeyValueStorage fileStorage,
            IEnumerable<IFtsIndex> ftsIndexes,
            IDatabase database)
        {
            this.sqLite = sqLite;
            this.databaseSchema = databaseSchema;
            this.container = container;
            this.log = log;
            this.fullTextSearchStoreFactory = fullTextSearchStoreFactory;
            this.migrations = migrations;
            this.fileStorage = fileStorage;
            this.ftsIndexes = ftsIndexes;
            this.database = database;
        }

        public bool NeedToUpgrade()
        {
            var schemas = GetChangedTables();
            var pendingMigrations = GetPendingMigrations();
            return schemas.Any() || pendingMigrations.Any();
        }

        /// <summary>
        /// Marks the state as current without doing any work: it saves the schemas and records
        /// every pending migration as applied. A failure to record one name is ignored, and the
        /// loop goes on to the next one.
        /// </summary>
        public void SetDBAsUpgraded()
        {
            databaseSchema.PersistTableSchemas();

            foreach (var migration in GetPendingMigrations())
            {
                var name = migration.GetType().Name;
                try
                {
                    MarkAsApplied(name);
                }
                catch (Exception)
                {
                }
                
            }
        }

        /// <summary>
        /// Tables come first, so migrations run against the current table layout. For example,
        /// OrganizationStateItemMigration writes into the OrganizationStateItem table. Full-text
        /// indexes are built last, from the migrated data.
        /// </summary>
        public void Upgrade()
        {
            foreach (var schema in GetChangedTables())
            {
                UpdateSchema(schema.TypeName);
            }

            foreach (var migration in GetPendingMigrations())
            {
                var name = migration.GetType().Name;
                log.Info($"Applying migration {name}");
                try
                {
                    migration.Run();
                    // Each name is recorded as soon as its migration succeeds. If a later
                    // migration fails, the earlier ones stay recorded and the next Upgrade starts
                    // again at the one that failed.
                    MarkAsApplied(name);
                    log.Info($"Done applying migration {name}");
                }
                catch (Exception ex)
                {
                    // The first failure stops the loop. It is wrapped with the migration's name,
                    // and the FTS step below does not run.
                    throw new InvalidOperationException($"Failed to apply migration {name}", ex);
                }
            }
            foreach (var ftsIndex in ftsIndexes)
            {
                if (!ftsIndex.HaveIndex())
                {
                    UpdateFTS(ftsIndex);
                }
            }
        }

        /// <summary>
        /// Loads every contractor, KDR line, document, document item and deal into memory and
        /// passes them to the index in one piece. ToDictionary by Id throws if two rows share an
        /// Id. The index is created only when at least one collection is non-empty.
        /// </summary>
        public void UpdateFTS(IFtsIndex index)
        {
            var changedData = new ChangedDataAdaptedToFTS
            {
                Contractors = database.Select<DomainModel.Contractors.Contractor>().ToArray().ToDictionary(x => x.Id),
                KdrLines = database.Select<DomainModel.KdrLine>().ToArray(),
                Documents = database.Select<DomainModel.Documents.Document>().ToArray(),
                DocumentItemsForDocuments = database.Select<DomainModel.Documents.DocumentItem>().ToArray().ToLookup(x => x.DocumentId),
                DocumentItems = database.Select<DomainModel.Documents.DocumentItem>().ToArray(),
                Deals = database.Select<DomainModel.Deals.Deal>().ToArray().ToDictionary(x => x.Id),
            };
            if (changedData.Contractors.Any() ||
               changedData.KdrLines.Any() ||
               changedData.Documents.Any() ||
               changedData.DocumentItems.Any() ||
               changedData.DocumentItemsForDocuments.Any() ||
               changedData.Deals.Any())
            {
                index.CreateIndex(changedData);
            }
        }

        public void PersistSchema()
        {
            databaseSchema.PersistTableSchemas();
        }

        private void UpdateSchema(string typeName)
        {
            // A name that matches no type in the container is skipped. Its chained types are then
            // not updated either.
            var type = GetTypeByNameOrNull(typeName);
            if (type == null)
                return;
            // Types chained to this one are updated first, through recursion, before this type's
            // own table.
            if (ChainedUpdateTypesProvider.Types.ContainsKey(typeName))
            {
                foreach (var typeForUpdate in ChainedUpdateTypesProvider.Types[typeName])
                {
                    UpdateSchema(typeForUpdate);
                }
            }
            if (typeof(IEntity).IsAssignableFrom(type))
            {
                // Tables marked with IUpdateTableSchemeWithoutRecreate keep their rows. Every
                // other entity table is dropped, which deletes its data, and then created again.
                if (!typeof(IUpdateTableSchemeWithoutRecreate).IsAssignableFrom(type))
                {
                    sqLite.DropTable(type);
                }

                sqLite.CreateTable(type);
            }
            if (typeof(IFulltextEntity).IsAssignableFrom(type))
            {
                // The full-text store is built for the closed type FullTextSearchStore<type>. Its
                // table is always recreated empty.
                var fts = fullTextSearchStoreFactory(
                    typeof(FullTextSearchStore<>).MakeGenericType(type));
                fts.DropTable();
                fts.CreateTable();
            }
            if (typeof(Business.KdrLines.IAggregation).IsAssignableFrom(type))
            {
                // Aggregation views are only dropped here. Nothing in this method creates them
                // again.
                sqLite.DropView(type);
            }
        }

        private IEnumerable<IMigration> GetPendingMigrations()
        {
            // Migrations are matched to the stored list by their short class name. Renaming a
            // migration class makes it run again.
            var appliedMigrations = new HashSet<string>(GetAppliedMigrations());
            return migrations
                .Where(m => !appliedMigrations.Contains(m.GetType().Name))
                .ToArray();
        }

        /// <summary>
        /// Returns the tables that are new or whose fields changed. Types that exist only among the
        /// persisted schemas are not returned. For example, with actual {A, B(Sum:Int32)} and
        /// persisted {B(Sum:Int64), C}, newTables is [A], changedTables is [B], and C is ignored.
        /// </summary>
        private TableSchema[] GetChangedTables()
        {
            var actualTableSchemas = databaseSchema.GetActualTableSchemas();
            var persistedTableSchemas = databaseSchema.GetPersistedTableSchemas();
            var newTables = actualTableSchemas
                .Except(persistedTableSchemas, tableNameComparer)
                .ToArray();
            var changedTables = actualTableSchemas
                .Join(
                    persistedTableSchemas,
                    c => c.TypeName,
                    c => c.TypeName,
                    (newSchema, oldSchema) => new
                    {
                        newSchema,
                        oldSchema
                    })
                .Where(o => !o.newSchema.FieldsAndTypes.IsEquivalentTo(o.oldSchema.FieldsAndTypes))
                .Select(c => c.newSchema)
                .ToArray();
            // Distinct by TypeName removes a table that appears in both lists, so it is updated
            // once.
            return newTables.Concat(changedTables).Distinct(tableNameComparer).ToArray();
        }

        private IEnumerable<string> GetAppliedMigrations()
        {
            return fileStorage.GetOrNull<string[]>(appliedMigrationsKey)
                ?? new string[0];
        }

        /// <summary>
        /// Reads the list, adds the name and writes the whole array back, so each call rewrites the
        /// stored list.
        /// </summary>
        private void MarkAsApplied(string migrationName)
        {
            var appliedMigrations = GetAppliedMigrations();

            fileStorage.Save(appliedMigrationsKey, appliedMigrations
                .Append(migrationName)
                .ToArray());
        }

        private Type GetTypeByNameOrNull(string typeName)
        {
            // SingleOrDefault gives null when no type has this name and throws when two container
            // types share it.
            return container.AllTypes.SingleOrDefault(x => x.Name == typeName);
        }
    }
}
