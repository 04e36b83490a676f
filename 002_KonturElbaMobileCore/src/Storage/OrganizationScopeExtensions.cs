/*
 * Convenience queries over an organization scope: a strict lookup by id, the highest stored
 * revision, counts, and a column sum. Each one builds on the scope's Select, so it sees only the
 * current organization's rows.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public static class OrganizationScopeExtensions
    {
        public static T GetById<T>(this IOrganizationScope organizationScope, Guid id)
            where T : OrganizationEntity, new()
        {
            // Take(2) is enough for Single to tell one match from several without loading more
            // rows. No match, or more than one, throws.
            var data = organizationScope.Select<T>().Where(x => x.Id == id).Take(2).ToArray();
            return data.Single();
        }

        public static long GetLastRevision<T>(this IOrganizationScope organizationScope) where T : OrganizationEntity, new()
        {
            // The highest RemoteRevision in the organization, or 0 when the table has no rows for
            // it.
            var entity = (Entity)organizationScope.Select<T>().OrderByDescending(x => x.RemoteRevision).FirstOrDefault();
            return entity?.RemoteRevision ?? 0;
        }

        /// <summary>
        /// Same query for a SelectedOrganizationScope, which does not implement IOrganizationScope.
        /// </summary>
        public static long GetLastRevision<T>(this SelectedOrganizationScope organizationScope) where T : OrganizationEntity, new()
        {
            var entity = (Entity)organizationScope.Select<T>().OrderByDescending(x => x.RemoteRevision).FirstOrDefault();
            return entity?.RemoteRevision ?? 0;
        }

        public static long GetCount<T>(this IOrganizationScope organizationScope) where T : OrganizationEntity, new()
        {
            // The count is computed by Count on the scope's query and widened to long.
            var count = organizationScope.Select<T>().Count();
            return count;
        }

        public static long GetCount<T>(this IOrganizationScope organizationScope, Expression<Func<T, bool>> predExpr)
            where T : OrganizationEntity, new()
        {
            var count = organizationScope.Select<T>().Count(predExpr);
            return count;
        }

        /// <summary>
        /// Without a field name, the entities' amount, their Sum column, is added up.
        /// </summary>
        public static decimal Sum<T>(this IOrganizationScope organizationScope, Expression<Func<T, bool>> predExpr, string fieldName = "Sum")
            where T : OrganizationEntity, new()
        {
            // The predicate is applied inside the organization filter, and the named column is
            // summed by the query's Sum.
            decimal res = organizationScope.Select<T>().Where(predExpr).Sum(fieldName);
            return res;
        }
    }
}
