/*
 * Keeps entities in one list for tests and answers the core's table queries with LINQ to objects.
 * Save replaces the row with the same runtime type and id, so saving an entity a second time
 * updates it. Select wraps a deferred view over the list, and each further query step wraps
 * another deferred sequence. Nothing runs until ToArray, ToList, Count, FirstOrDefault or Sum
 * enumerates it. So a query sees the rows as they are at that moment, not as they were when the
 * query was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Storage;

namespace Tests.Core
{
    /// <summary>
    /// Test double of the core's database: entities kept in a list, one row per id, queried with
    /// LINQ to objects.
    /// </summary>
    public class InMemoryDatabase : IDatabase
    {
        private readonly List<Entity> rows = new List<Entity>();

        public void Save<T>(T data) where T : Entity
        {
            // Matching on runtime type as well as id lets entities of different types share an id.
            // Removing before adding keeps one row per type and id. The entity is stored by
            // reference, so later changes to the object show up in later queries.
            rows.RemoveAll(x => x.GetType() == data.GetType() && x.Id == data.Id);
            rows.Add(data);
        }

        public void Delete<T>(T data) where T : Entity
        {
            rows.RemoveAll(x => x.GetType() == data.GetType() && x.Id == data.Id);
        }

        public ITableQuery<T> Select<T>() where T : Entity
        {
            // OfType also yields rows whose types derive from T.
            return new ListTableQuery<T>(rows.OfType<T>());
        }

        private class ListTableQuery<T> : ITableQuery<T>
        {
            private readonly IEnumerable<T> items;

            public ListTableQuery(IEnumerable<T> items)
            {
                this.items = items;
            }

            /// <summary>
            /// The expression is compiled to a delegate on every call and run in memory.
            /// </summary>
            public ITableQuery<T> Where(Expression<Func<T, bool>> predExpr) => new ListTableQuery<T>(items.Where(predExpr.Compile()));
            public ITableQuery<T> OrderBy<U>(Expression<Func<T, U>> orderExpr) => new ListTableQuery<T>(items.OrderBy(orderExpr.Compile()));
            public ITableQuery<T> OrderByDescending<U>(Expression<Func<T, U>> orderExpr) => new ListTableQuery<T>(items.OrderByDescending(orderExpr.Compile()));
            /// <summary>
            /// The cast holds only when the step before was OrderBy or OrderByDescending. Otherwise
            /// it throws InvalidCastException.
            /// </summary>
            public ITableQuery<T> ThenBy<U>(Expression<Func<T, U>> orderExpr) => new ListTableQuery<T>(((IOrderedEnumerable<T>)items).ThenBy(orderExpr.Compile()));
            public ITableQuery<T> ThenByDescending<U>(Expression<Func<T, U>> orderExpr) => new ListTableQuery<T>(((IOrderedEnumerable<T>)items).ThenByDescending(orderExpr.Compile()));
            public ITableQuery<T> Take(int n) => new ListTableQuery<T>(items.Take(n));
            public ITableQuery<T> Skip(int n) => new ListTableQuery<T>(items.Skip(n));
            public T[] ToArray() => items.ToArray();
            public List<T> ToList() => items.ToList();
            public int Count() => items.Count();
            public int Count(Expression<Func<T, bool>> predExpr) => items.Count(predExpr.Compile());
            public T FirstOrDefault() => items.FirstOrDefault();

            public decimal Sum(string fieldName)
            {
                // fieldName must name a public instance property of T, and the lookup is
                // case-sensitive.
                var property = typeof(T).GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance);
                // Null values count as zero, and other values go through Convert.ToDecimal. For
                // example, rows whose property holds 5000 and null sum to 5000.
                return items.Sum(x => Convert.ToDecimal(property.GetValue(x) ?? 0m));
            }
        }
    }
}
