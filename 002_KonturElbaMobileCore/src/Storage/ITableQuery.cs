using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// A query over one table. Each builder call returns a query that is still translated to SQL;
    /// ToArray, ToList, Count, FirstOrDefault and Sum run it.
    /// </summary>
    public interface ITableQuery<T>
    {
        ITableQuery<T> Where(Expression<Func<T, bool>> predExpr);
        ITableQuery<T> OrderBy<U>(Expression<Func<T, U>> orderExpr);
        ITableQuery<T> OrderByDescending<U>(Expression<Func<T, U>> orderExpr);
        ITableQuery<T> ThenBy<U>(Expression<Func<T, U>> orderExpr);
        ITableQuery<T> ThenByDescending<U>(Expression<Func<T, U>> orderExpr);
        ITableQuery<T> Take(int n);
        ITableQuery<T> Skip(int n);
        T[] ToArray();
        List<T> ToList();
        int Count();
        int Count(Expression<Func<T, bool>> predExpr);
        T FirstOrDefault();
        decimal Sum(string fieldName);
    }
}
