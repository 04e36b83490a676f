/*
 * Adds LINQ-like helpers to ITableQuery that fetch only as many rows as they need. Any tests
 * whether the first row is null. The Single variants take at most two rows, which is enough to
 * detect a second match without reading the whole result.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.Core.Properties;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public static class TableQueryExtensions
    {
        public static bool Any<T>(this ITableQuery<T> query)
        {
            return query.FirstOrDefault() != null;
        }
        
        public static bool Any<T>(this ITableQuery<T> query, Expression<Func<T, bool>> filter)
        {
            return query.Where(filter).FirstOrDefault() != null;
        }
        
        public static T Single<T>(this ITableQuery<T> query)
        {
            // Two rows are enough for Enumerable.Single to throw when there is no match or more
            // than one.
            return query.Take(2).ToArray().Single();
        }
        
        public static T SingleOrDefault<T>(this ITableQuery<T> query)
        {
            return query.Take(2).ToArray().SingleOrDefault();
        }

        public static T SingleOrDefault<T>(this ITableQuery<T> query, [InstantHandle] Expression<Func<T, bool>> filter)
        {
            return query.Where(filter).Take(2).SingleOrDefault();
        }

        public static T FirstOrDefault<T>(this ITableQuery<T> query, [InstantHandle] Expression<Func<T, bool>> filter)
        {
            return query.Where(filter).FirstOrDefault();
        }
    }
}
