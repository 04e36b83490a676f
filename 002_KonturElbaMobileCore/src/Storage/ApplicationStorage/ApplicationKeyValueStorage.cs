/*
 * Keeps string values by key for the whole application, as ApplicationStateItem rows that are not
 * tied to any abonent. Save updates the row for the key, or builds a new one, while holding a lock
 * for this instance. TryGet and Delete look up the row by key without the lock. A missing key
 * makes TryGet return false with a null value and makes Delete do nothing.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using System;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    internal class ApplicationKeyValueStorage : IApplicationKeyValueStorage
    {
        private readonly IDatabase database;
        private readonly object lockObject = new object();

        public ApplicationKeyValueStorage(IDatabase database)
        {
            this.database = database;
        }

        public void Save(string key, string value)
        {
            // Null is refused. The extension methods write an empty string when there is no value.
            if (value == null)
                throw new InvalidOperationException();
            lock (lockObject)
            {
                // The lookup and the save sit inside one lock, so two saves of a new key on this
                // instance cannot both build a row.
                var item = database.Select<ApplicationStateItem>().SingleOrDefault(x => x.Key == key);
                if (item == null)
                {
                    item = new ApplicationStateItem
                    {
                        Created = DateTimeHelpers.Now,
                        Key = key
                    };
                }
                item.Value = value;
                database.Save(item);
            }
        }

        public bool TryGet(string key, out string value)
        {
            value = null;
            // SingleOrDefault throws if more than one row matches the key.
            var item = database.Select<ApplicationStateItem>().SingleOrDefault(x => x.Key == key);
            if (item == null)
                return false;
            value = item.Value;
            return true;
        }

        public void Delete(string key)
        {
            var item = database.Select<ApplicationStateItem>().SingleOrDefault(x => x.Key == key);
            if (item == null)
                return;
            database.Delete(item);
        }
    }
}
