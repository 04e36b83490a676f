/*
 * Helpers that run SQL through ISQLite to drop views and tables, create FTS4 full-text tables, and
 * list the existing tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public static class SqliteExtensions
    {
        public static void DropView(this ISQLite sqLite, Type view)
        {
            // IF EXISTS makes dropping a missing view a no-op. The name is wrapped in double
            // quotes as an SQL identifier.
            sqLite.Execute(string.Format("DROP VIEW IF EXISTS \"{0}\"", TableHelpers.GetTableName(view)));
        }

        public static void DropTable(this ISQLite sqlite, Type type)
        {
            sqlite.Execute(string.Format("DROP TABLE IF EXISTS \"{0}\"", TableHelpers.GetTableName(type)));
        }

        /// <summary>
        /// The columns are all public instance property names of T, and ColumnAttribute names are
        /// not applied.
        /// </summary>
        public static void CreateTableFTS<T>(this ISQLite sqlite)
        {
            sqlite.CreateTableFTS<T>(TableHelpers.GetColumnNames<T>().ToArray());
        }

        public static void CreateTableFTS<T>(this ISQLite sqlite, string[] fields)
        {
            // IF NOT EXISTS leaves an existing table unchanged, even when its columns differ from
            // fields. The table name is not quoted here.
            var query = $"CREATE VIRTUAL TABLE IF NOT EXISTS {TableHelpers.GetTableName<T>()} USING fts4({string.Join(",", fields)})";
            sqlite.Execute(query);
        }

        public static IEnumerable<string> GetTableNames(this ISQLite sql)
        {
            // Only rows of type 'table' in sqlite_master are listed, so views are left out.
            return sql.Query<TrashContract>("SELECT name FROM sqlite_master where type='table'")
                .Select(x => x.name);
        }

        /// <summary>
        /// The lowercase name property lets the query's name column map onto it.
        /// </summary>
        class TrashContract
        {
            public string name { get; set; }
        }
    }
}
