/*
 * Wraps IDatabase so that user-owned entities are read and written only for the current user from
 * userContext.Require. Save stamps that UserId on the entity. Delete and GetByIdOrDefault throw
 * ScopeViolationException for a row that belongs to another user. Select filters the rows by
 * UserId.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class UserScope : IUserScope
    {
        private readonly IDatabase database;
        private readonly IUserContext userContext;

        public UserScope(IDatabase database, IUserContext userContext)
        {
            this.database = database;
            this.userContext = userContext;
        }

        public void Save<T>(T data) where T : UserEntity
        {
            // Overwrites any UserId already set on the entity, so it cannot be saved under another
            // user.
            data.UserId = userContext.Require();

            database.Save(data);
        }

        public void Delete<T>(T data) where T : UserEntity
        {
            if (data.UserId != userContext.Require())
                throw new ScopeViolationException();

            database.Delete(data);
        }

        public T GetByIdOrDefault<T>(Guid id) where T : UserEntity, new()
        {
            var user = database.GetByIdOrDefault<T>(id);

            // A missing row returns null without a check; only a found row is compared with the
            // current user.
            if (user != null)
                if (user.UserId != userContext.Require())
                    throw new ScopeViolationException();

            return user;
        }

        public ITableQuery<T> Select<T>() where T : UserEntity, new()
        {
            // The user id is read once into a local, so the query expression uses a fixed value.
            var userId = userContext.Require();

            return database.Select<T>()
                .Where(x => x.UserId == userId);
        }

        /// <summary>
        /// Looks up the ids in batches of 50, one Select per batch, and joins the results. For
        /// example, 120 ids give batches of 50, 50 and 20. An empty array gives an empty result
        /// without a query.
        /// </summary>
        public T[] SelectByIdArray<T>(Guid[] guids) where T : UserEntity, new()
        {
            var result = new System.Collections.Generic.List<T>();
            const int count = 50;
            var i = 0;
            while (i < guids.Length)
            {
                var partOfGuids = guids.Skip(i).Take(count).ToArray();
                if (partOfGuids.Any())
                    result.AddRange(this.Select<T>().Where(x => partOfGuids.Contains(x.Id)).ToArray());

                i += count;
            }

            return result.ToArray();
        }
    }
}
