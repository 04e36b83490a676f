/*
 * Wraps one SQLite connection behind the app's storage and transaction interfaces, opening it
 * lazily on first use and building its schema then. The connection field is static, so every
 * instance shares one connection, and the settings, container and index factory of whichever
 * instance opens it decide how it is built. Writes and queries are serialized by one static lock
 * and transactions by another. Flush and Dispose drop the connection, and the next call reopens it
 * and rebuilds the schema.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite;
using SimpleContainer;
using CreateFlags = Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite.CreateFlags;

namespace Kontur.Elba.Mobile.Shared.Storage
{
    public class SQLiteDatabase : ISQLite, ITransaction
    {
        public SQLiteDatabase(IContainer container, IndexFactory indexFactory, DatabaseSettings settings, ILog log)
        {
            this.container = container;
            this.indexFactory = indexFactory;
            this.settings = settings;
            this.log = log;
        }

        public ITableQuery<T> Table<T>() where T : Entity
        {
            return GetConnection().Table<T>();
        }

        public void Save<T>(T data) where T : Entity
        {
            lock (modificationLock)
            {
                // InsertOrReplace overwrites any row that has the same primary key, so saving an
                // entity twice updates it rather than failing.
                GetConnection().InsertOrReplace(data);
            }
        }

        public void Delete<T>(T objectToDelete) where T : Entity
        {
            lock (modificationLock)
            {
                GetConnection().Delete(objectToDelete);
            }
        }

        public void Truncate(Type type)
        {
            lock (modificationLock)
            {
                GetConnection().DeleteAll(type);
            }
        }

        public void CreateTable(Type type)
        {
            lock (modificationLock)
            {
                GetConnection().CreateTable(type, CreateFlags.None);
            }
        }

        public int Execute(string query, params object[] args)
        {
            lock (modificationLock)
            {
                return GetConnection().Execute(query, args);
            }
        }

        public List<T> Query<T>(string query, params object[] args)
        {
            lock (modificationLock)
            {
                return GetConnection().Query<T>(query, args);
            }
        }

        public T ExecuteScalar<T>(string query, params object[] args)
        {
            return GetConnection().ExecuteScalar<T>(query, args);
        }

        public void RunInTransaction(Action action)
        {
            // Transactions are serialized among themselves by their own lock, separate from the
            // lock used by single writes.
            lock (modificationTransactionLock)
            {
                GetConnection().RunInTransaction(action);
            }
        }

        public void Flush()
        {
            lock (initializationLock)
            {
                // The finally block clears the field even when Close throws, so the next call
                // opens a fresh connection instead of reusing a broken one.
                try
                {
                    connection?.Close();
                }
                finally 
                {
                    connection = null;
                }
            }
        }

        public void Dispose()
        {
            lock (initializationLock)
            {
                // A second Dispose, or one after Flush, finds null and does nothing, so nothing is
                // logged.
                if (connection != null)
                {
                    log.Info("Begin dispose");
                    connection.Dispose();
                    connection = null;
                    log.Info("End dispose");
                }
            }
        }

        private SQLiteConnection GetConnection()
        {
            // The fast path returns an already-open connection without creating anything.
            lock (initializationLock)
            {
                if (connection != null)
                    return connection;
            }

            lock (initializationLock)
            {
                // The check is repeated because another thread may have opened the connection
                // between the first lock and this one.
                if (connection != null)
                    return connection;

                connection = CreateConnection();
            }

            // The field is read under the lock again because a concurrent Flush or Dispose may
            // have set it to null in the meantime.
            lock (initializationLock)
            {
                return connection;
            }
        }
        
        private SQLiteConnection CreateConnection()
        {
            // The connection is opened read-write, creates the database file if it is missing, and
            // uses full mutex mode.
            var db = new SQLiteConnection(settings.Path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false)
            {
                Trace = settings.LogGeneratedRequests
            };
            // Each configured statement runs once, before any table is created, on every newly
            // opened connection.
            foreach (var configString in settings.ConfigStrings)
            {
                db.ExecuteScalar<string>(configString);
            }

            try
            {
                // A table is created for each non-abstract Entity implementation registered in the
                // container. Abstract base types are skipped because they cannot hold rows.
                foreach (var type in container.GetImplementationsOf(typeof(Entity)).Where(x => !x.GetTypeInfo().IsAbstract))
                {
                    db.CreateTable(type, CreateFlags.None);
                }

                foreach (var indexDescriptor in indexFactory.GetIndexes())
                {
                    db.CreateIndex(indexDescriptor.TableName, indexDescriptor.Columns, false);
                }
            }
            catch (Exception)
            {
                // On a schema failure the half-built connection is disposed and the exception
                // rethrown, so the static field never holds it.
                db.Dispose();
                throw;
            }
            return db;
        }

        /// <summary>
        /// Shared by all instances. It is null until first use and again after Flush or Dispose.
        /// </summary>
        private volatile static SQLiteConnection connection;
        private static readonly object initializationLock = new object();
        private readonly IContainer container;
        private static readonly object modificationLock = new object();
        private static readonly object modificationTransactionLock = new object();
        private readonly IndexFactory indexFactory;
        private readonly DatabaseSettings settings;
        private readonly ILog log;
    }
}
