/*
 * Implements IDatabase over ISQLite. Before a write, it fills in a missing Id and Created time.
 * Writes are retried while SQLite reports busy. Delete only sets the Deleted flag and goes through
 * Save, which then calls sql.Delete.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class Database : IDatabase
    {
        private readonly ISQLite sql;

        public Database(ISQLite sql)
        {
            this.sql = sql;
        }

        public void Save<T>(T data) where T : Entity
        {
            SetFields(data);

            // Allows up to 5 retries, 200 ms apart, on SQLiteExceptionBusy; Wait blocks the caller
            // until the action completes or the retries run out.
            Retry.Exception<SQLiteExceptionBusy>()
                .WithMaxRetryCount(5)
                .WithDelay(TimeSpan.FromMilliseconds(200))
                .AsyncAction(() =>
                    {
                        // Save also performs deletion for entities already flagged Deleted.
                        if (data.Deleted)
                            sql.Delete(data);
                        else
                            sql.Save(data);
                        return Task.FromResult(true);
                    })
                .Wait();
        }

        public void Delete<T>(T data) where T : Entity
        {
            data.Deleted = true;

            // Save has its own retry loop, so each outer attempt can itself retry up to 5 times.
            Retry.Exception<SQLiteExceptionBusy>()
                .WithMaxRetryCount(5)
                .WithDelay(TimeSpan.FromMilliseconds(200))
                .AsyncAction(() =>
                    {
                        Save(data);
                        return Task.FromResult(true);
                    })
                .Wait();
        }

        public ITableQuery<T> Select<T>() where T : Entity
        {
            return sql.Table<T>();
        }

        private void SetFields<T>(T data) where T : Entity
        {
            // Only empty or default values are replaced, so an existing Id or Created time is
            // kept.
            if (data.Id == Guid.Empty)
                data.Id = Guid.NewGuid();

            if (data.Created == default(DateTime))
                data.Created = DateTimeHelpers.Now;
        }
    }
}
