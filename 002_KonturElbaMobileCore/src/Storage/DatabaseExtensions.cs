/*
 * Id lookups and a latest-revision lookup built on IDatabase.Select.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public static class DatabaseExtensions
    {
        public static T GetById<T>(this IDatabase database, Guid id) where T : Entity, new()
        {
            // Matches are materialized first, and the helper Single gets a message naming the type
            // and id.
            return database.Select<T>()
                .Where(x => x.Id == id)
                .ToArray()
                .Single("entity of type {0} with id {1}", typeof(T).Name, id);
        }

        public static T GetByIdOrDefault<T>(this IDatabase database, Guid id) where T : Entity, new()
        {
            return database.Select<T>()
                .Where(x => x.Id == id)
                .FirstOrDefault();
        }

        public static long GetLastRevision<T>(this IDatabase database) where T : Entity, new()
        {
            // Sorting by RemoteRevision in descending order puts the latest revision first.
            var entity = database.Select<T>()
                .OrderByDescending(x => x.RemoteRevision)
                .FirstOrDefault();

            // An empty table gives revision 0.
            return entity == null ? 0 : entity.RemoteRevision;
        }
    }
}
