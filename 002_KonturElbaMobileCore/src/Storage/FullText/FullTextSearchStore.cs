/*
 * Gives access to the full-text table of entity type T by building SQL strings around a MATCH on
 * the SearchText column. Every operation first goes through GetDatabase, which calls
 * CreateTableFTS<T> so the table is created before it is used. Search text is normalized by
 * createQueryReal and bound as the first argument with "*" appended. Each CommandParameter filter
 * adds an AND clause, and its value is bound after the match text, in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage.FullText
{
    public class FullTextSearchStore<T> : IFullTextSearchStore where T : IFulltextEntity
    {
        private readonly ISQLite sqLiteDatabase;
        private readonly string tableName = TableHelpers.GetTableName<T>();

        public FullTextSearchStore(ISQLite sqLiteDatabase)
        {
            this.sqLiteDatabase = sqLiteDatabase;
        }

        public T GetByIdOrDefault(Guid id)
        {
            return GetDatabase().Query<T>("SELECT * FROM " + tableName + " WHERE Id=?", id).FirstOrDefault();
        }

        public Guid[] FindIdsByFulltext(string searchQuery, string orderBy, int skip, int limit,
            params CommandParameter[] parameters)
        {
            return FindIdsByFulltextInner(searchQuery, orderBy, skip, limit, parameters);
        }

        /// <summary>
        /// When limit is -1, no LIMIT or OFFSET is added and skip is ignored. For example, limit 20
        /// and skip 40 append " LIMIT 20 OFFSET 40". Only parameters with NeedPlaceholder supply
        /// bound values, so the argument array must follow the order of the "?" marks in the SQL.
        /// </summary>
        private Guid[] FindIdsByFulltextInner(string searchQuery, string orderBy, int skip, int limit,
            CommandParameter[] parameters)
        {
            var commandString = new StringBuilder()
                .Append("SELECT Id")
                .Append(" FROM ").Append(tableName)
                .Append(" WHERE ").Append("SearchText MATCH ?")
                .Append(parameters.Select(x => " AND " + x.Column + x.ComparingMethod + (x.NeedPlaceholder ? "?" : string.Empty)).JoinStrings(" "))
                .Append(" ORDER BY ").Append(orderBy)
                .Append(limit == -1 ? string.Empty : " LIMIT ")
                .Append(limit == -1 ? string.Empty : limit.ToString())
                .Append(limit == -1 ? string.Empty : " OFFSET ")
                .Append(limit == -1 ? string.Empty : skip.ToString())
                .ToString();
            var query = createQueryReal(searchQuery);

            return GetDatabase().Query<ObjectId>(commandString,
                    parameters.Where(x=>x.NeedPlaceholder).Select(x => x.Value).Prepend(query + "*").ToArray()
                )
                .Select(x => x.Id).ToArray();
        }


        /// <summary>
        /// Target type that receives only the Id column from the query.
        /// </summary>
        class ObjectId
        {
            public Guid Id { get; set; }
        }

        /// <summary>
        /// Trims and lowercases the text, turns "ё" into "е", spaces into "*" and hyphens into "?".
        /// For example, " Foo Bar-x " becomes "foo*bar?x", and the caller then binds "foo*bar?x*".
        /// Null input gives an empty string.
        /// </summary>
        private static string createQueryReal(string searchQuery)
        {
            return searchQuery.EmptyIfNull()
                .TrimSafe()
                .ToLowerInvariant()
                .Replace("ё", "е")
                .Replace(" ", "*")
                .Replace("-", "?");
        }

        public IEnumerable<T> FindItemsByFulltext(string searchQuery, string orderBy, int limit = -1, params CommandParameter[] parameters)
        {
            // With no search text, the table is filtered only by the parameters. The constant 1
            // keeps the WHERE clause valid so that the AND clauses can follow. A limit adds LIMIT
            // but no OFFSET.
            if (searchQuery.IsFilled() == false)
            {
                var allItemsCommandString = new StringBuilder()
                    .Append("SELECT *")
                    .Append(" FROM ").Append(tableName)
                    .Append(" WHERE ")
                    .Append(" 1 " )
                    .Append(parameters.Select(x => " AND " + x.Column + x.ComparingMethod + (x.NeedPlaceholder ? "?" : string.Empty)).JoinStrings(" "))
                    .Append(" ORDER BY ").Append(orderBy)
                    .Append(limit == -1 ? " " : " LIMIT ")
                    .Append(limit == -1 ? " " : limit.ToString())
                    .ToString();

                return GetDatabase().Query<T>(allItemsCommandString, parameters.Where(x => x.NeedPlaceholder).Select(x => x.Value).ToArray()).ToArray();
            }

            // When search text is given, the limit argument is not applied.
            var commandString = new StringBuilder()
                .Append("SELECT *")
                .Append(" FROM ").Append(tableName)
                .Append(" WHERE ").Append(" SearchText MATCH ?")
                .Append(parameters.Select(x => " AND " + x.Column + x.ComparingMethod + (x.NeedPlaceholder ? "?" : string.Empty)).JoinStrings(" "))
                .Append(" ORDER BY ").Append(orderBy)
                .ToString();
            var query = createQueryReal(searchQuery);

            return GetDatabase().Query<T>(commandString,
                    parameters.Where(x => x.NeedPlaceholder).Select(x => x.Value).Prepend(query + "*").ToArray()
                )
                .ToArray();
        }

        public void InsertInFullTextTable(params CommandParameter[] parameters)
        {
            // Every parameter value is bound here, whatever its NeedPlaceholder setting, and the
            // columns and values follow the order of the parameters.
            GetDatabase().Execute(PrepareInsertCommand(parameters), parameters.Select(x => x.Value).ToArray());
        }

        public void Delete(Guid id)
        {
            GetDatabase().Execute("DELETE FROM " + tableName + " WHERE Id=?", id);
        }

        /// <summary>
        /// The additional parameter always compares its Column with "=" and ignores
        /// ComparingMethod.
        /// </summary>
        public void Delete(string fieldName, string value, CommandParameter additionalParameter = null)
        {
            if (additionalParameter == null)
            {
                GetDatabase().Execute("DELETE FROM " + tableName + " WHERE " + fieldName + "=?", value);
            }
            else
            {
                GetDatabase().Execute("DELETE FROM " + tableName + " WHERE " + fieldName + "=? AND " + additionalParameter.Column + "=?", value, additionalParameter.Value);
            }
        }

        public void DropTable()
        {
            GetDatabase().Execute("DROP TABLE IF EXISTS " + tableName);
        }

        /// <summary>
        /// Creating the table is a side effect of GetDatabase, so calling it is enough.
        /// </summary>
        public void CreateTable()
        {
            GetDatabase();
        }

        private ISQLite GetDatabase()
        {
            // Runs before every statement, including DropTable, so the table is ensured first.
            sqLiteDatabase.CreateTableFTS<T>();
            return sqLiteDatabase;
        }

        private string PrepareInsertCommand(CommandParameter[] parameters)
        {
            return "INSERT INTO " + tableName + " (" +
                   parameters.Select(x => x.Column).JoinStrings(", ") + ") VALUES(" +
                   parameters.Select(x => "?").JoinStrings(", ") + ")";
        }

        public bool HaveAny()
        {
            // LIMIT 1 means at most one row is read to answer the check.
            var commandString = new StringBuilder()
                .Append("SELECT *")
                .Append(" FROM ").Append(tableName)
                .Append(" LIMIT 1")
                .ToString();
            return GetDatabase().Query<T>(commandString).ToArray().Any();
        }
    }
}
