/*
 * Wraps IDatabase so that reads and writes of abonent entities are tied to the abonent that the
 * context currently requires. Save stamps the current abonent onto the entity before storing it.
 * Delete and GetByIdOrDefault throw ScopeViolationException when the entity belongs to another
 * abonent. Select adds an abonent filter to the table query, and SelectByIdArray builds on Select,
 * so its results are filtered the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class AbonentScope : IAbonentScope
    {
        private readonly IDatabase database;
        private readonly IAbonentContext abonentContext;

        public AbonentScope(IDatabase database, IAbonentContext abonentContext)
        {
            this.database = database;
            this.abonentContext = abonentContext;
        }

        public void Save<T>(T data) where T : AbonentEntity
        {
            // Any AbonentId already on the entity is overwritten, so saving through this scope
            // always reassigns the entity to the current abonent.
            data.AbonentId = abonentContext.Require();
            database.Save(data);
        }

        public void Delete<T>(T data) where T : AbonentEntity
        {
            // The check runs before the database call, so an entity of another abonent is never
            // marked deleted.
            if (data.AbonentId != abonentContext.Require())
                throw new ScopeViolationException();

            database.Delete(data);
        }

        public T GetByIdOrDefault<T>(Guid id) where T : AbonentEntity, new()
        {
            var entity = database.GetByIdOrDefault<T>(id);

            // A missing row returns null without a check; a row owned by another abonent throws
            // instead of being returned.
            if (entity != null && entity.AbonentId != abonentContext.Require())
                throw new ScopeViolationException();

            return entity;
        }

        public ITableQuery<T> Select<T>() where T : AbonentEntity, new()
        {
            // The id is read once into a local, so the query compares against a fixed value.
            var abonentId = abonentContext.Require();
            return database.Select<T>().Where(x => x.AbonentId == abonentId);
        }

        public T[] SelectByIdArray<T>(Guid[] guids) where T : AbonentEntity, new()
        {
            var list = new List<T>();
            // Splits the ids by position into chunks of at most 50 and queries each chunk
            // separately. For example, 120 ids give three chunks: indexes 0–49, 50–99 and 100–119.
            // An empty array gives no chunks and an empty result.
            var guidArrays = guids.Select((s, i) => 
                new { Value = s, Index = i }).GroupBy(x => x.Index / 50, (key, grp) => grp.Select(x => x.Value).ToArray()
            );

            foreach (var partOfGuids in guidArrays)
            {
                // Each chunk goes through Select, so the abonent filter applies to every chunk.
                if (partOfGuids.Any())
                    list.AddRange(Select<T>()
                        .Where(x => partOfGuids.Contains(x.Id))
                        .ToArray());
            }
            
            return list.ToArray();
        }
    }
}
