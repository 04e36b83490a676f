/*
 * Wraps a sqlite-net TableQuery behind ITableQuery. Each builder call returns a new wrapper around
 * the query sqlite-net builds and never changes the wrapped query of this one. The terminal calls
 * run the query inside SQLiteConnection.Busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite
{
    /// <summary>
    /// A query of sqlite-net seen through the core's ITableQuery; each builder call gives a new
    /// query, the terminal calls run it.
    /// </summary>
    public class TableQuery<T> : ITableQuery<T>
    {
        private readonly global::SQLite.TableQuery<T> query;

        public TableQuery(global::SQLite.TableQuery<T> query)
        {
            this.query = query;
        }

        public ITableQuery<T> Where(Expression<Func<T, bool>> predExpr)
        {
            return new TableQuery<T>(query.Where(predExpr));
        }

        public ITableQuery<T> OrderBy<U>(Expression<Func<T, U>> orderExpr)
        {
            return new TableQuery<T>(query.OrderBy(orderExpr));
        }

        public ITableQuery<T> OrderByDescending<U>(Expression<Func<T, U>> orderExpr)
        {
            return new TableQuery<T>(query.OrderByDescending(orderExpr));
        }

        public ITableQuery<T> ThenBy<U>(Expression<Func<T, U>> orderExpr)
        {
            return new TableQuery<T>(query.ThenBy(orderExpr));
        }

        public ITableQuery<T> ThenByDescending<U>(Expression<Func<T, U>> orderExpr)
        {
            return new TableQuery<T>(query.ThenByDescending(orderExpr));
        }

        public ITableQuery<T> Take(int n)
        {
            // Take and Skip pass straight to sqlite-net, which turns them into the query's limit
            // and offset.
            return new TableQuery<T>(query.Take(n));
        }

        public ITableQuery<T> Skip(int n)
        {
            return new TableQuery<T>(query.Skip(n));
        }

        public T[] ToArray()
        {
            // Every terminal call hands its work to SQLiteConnection.Busy as a delegate, so the
            // query runs only inside that call.
            return SQLiteConnection.Busy(() => query.ToArray());
        }

        public List<T> ToList()
        {
            return SQLiteConnection.Busy(() => query.ToList());
        }

        public int Count()
        {
            return SQLiteConnection.Busy(() => query.Count());
        }

        public int Count(Expression<Func<T, bool>> predExpr)
        {
            return SQLiteConnection.Busy(() => query.Count(predExpr));
        }

        public T FirstOrDefault()
        {
            return SQLiteConnection.Busy(() => query.FirstOrDefault());
        }

        /// <summary>
        /// The sum of the named property over the rows of the query; empty values count as zero.
        /// </summary>
        public decimal Sum(string fieldName)
        {
            // The property is found by name at run time through reflection.
            var property = typeof(T).GetRuntimeProperty(fieldName);
            // Sums in memory after loading every row of the query. Example: values 1.5, null and 2
            // give 3.5, and no rows give 0.
            return ToArray()
                .Select(x => property.GetValue(x))
                .Where(x => x != null)
                .Sum(x => Convert.ToDecimal(x));
        }
    }
}
