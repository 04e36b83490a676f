/*
 * Keeps string values by key separately for each abonent, as AbonentStateItem rows filtered by
 * both Key and the abonent id from IAbonentContext. Each call reads the current abonent again, so
 * the same key can give different values once the context changes. With no current abonent, Save
 * and Delete do nothing and TryGet reports the key as missing. Only Save takes the lock. TryGet
 * and Delete read without it.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    public class AbonentKeyValueStorage
    {
        private readonly IDatabase database;
        private readonly IAbonentContext abonentContext;
        private readonly object lockObject = new object();

        public AbonentKeyValueStorage(IDatabase database, IAbonentContext abonentContext)
        {
            this.database = database;
            this.abonentContext = abonentContext;
        }

        public void Save(string key, string value)
        {
            // A null value is refused. The typed extensions store an empty string to mean "no
            // value" and never pass null.
            if (value == null)
                throw new InvalidOperationException();
            // The lock keeps two concurrent saves of the same key from both inserting, which would
            // leave the abonent two rows for the key.
            lock (lockObject)
            {
                // The abonent is read inside the lock, so the lookup and the write below use the
                // same id.
                var abonentId = abonentContext.GetOrDefault();
                if (abonentId == null)
                    return;
                // SingleOrDefault throws if two rows already share this key and abonent, so the
                // lock is what keeps that from happening.
                var item = database.Select<AbonentStateItem>()
                    .SingleOrDefault(x => x.Key == key && x.AbonentId == abonentId.Value);
                if (item == null)
                {
                    // Created is set only when the row is first made. Later saves replace Value
                    // and keep the original Created.
                    item = new AbonentStateItem
                    {
                        Created = DateTimeHelpers.Now,
                        Key = key,
                        AbonentId = abonentId.Value
                    };
                }
                item.Value = value;
                // The same Save call stores both a newly built item and one that was found.
                database.Save(item);
            }
        }

        public bool TryGet(string key, out string value)
        {
            value = null;
            var abonentId = abonentContext.GetOrDefault();
            if (abonentId == null)
                return false;
            var item = database.Select<AbonentStateItem>().SingleOrDefault(x => x.Key == key && x.AbonentId == abonentId.Value);
            if (item == null)
                return false;
            value = item.Value;
            return true;
        }

        public void Delete(string key)
        {
            var abonentId = abonentContext.GetOrDefault();
            if (abonentId == null)
                return;
            var item = database.Select<AbonentStateItem>().SingleOrDefault(x => x.Key == key && x.AbonentId == abonentId.Value);
            if (item == null)
                return;
            database.Delete(item);
        }
    }
}
