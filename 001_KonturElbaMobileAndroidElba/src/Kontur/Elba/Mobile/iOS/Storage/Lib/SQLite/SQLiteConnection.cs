using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite
{
    /// <summary>
    /// The connection over sqlite-net: takes this namespace's flags, maps the project's own storage
    /// attributes, reads rows of any type and reports a busy database as SQLiteExceptionBusy.
    /// </summary>
    public class SQLiteConnection : global::SQLite.SQLiteConnection
    {
        /// <summary>
        /// Dates not stored as ticks are kept as SQLite's own date text, the form the core's SQL
        /// compares them with: DATETIME('now','localtime') and a day's end 'yyyy-MM-dd 23:59:59'.
        /// </summary>
        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = true)
            : base(new global::SQLite.SQLiteConnectionString(databasePath, (global::SQLite.SQLiteOpenFlags)openFlags,
                storeDateTimeAsTicks, dateTimeStringFormat: "yyyy'-'MM'-'dd' 'HH':'mm':'ss"))
        {
        }

        public global::SQLite.CreateTableResult CreateTable(Type type, CreateFlags createFlags)
        {
            return Busy(() => base.CreateTable(type, MappingFlags(type, (global::SQLite.CreateFlags)createFlags)));
        }

        public new ITableQuery<T> Table<T>()
        {
            Map(typeof(T));
            return new TableQuery<T>(new global::SQLite.TableQuery<T>(this));
        }

        public new List<T> Query<T>(string query, params object[] args)
        {
            return Busy(() => Query(Map(typeof(T)), query, args).Cast<T>().ToList());
        }

        public new int Execute(string query, params object[] args)
        {
            return Busy(() => base.Execute(query, args));
        }

        public new T ExecuteScalar<T>(string query, params object[] args)
        {
            return Busy(() => base.ExecuteScalar<T>(query, args));
        }

        public new int InsertOrReplace(object obj)
        {
            Map(obj.GetType());
            return Busy(() => base.InsertOrReplace(obj));
        }

        public new int Delete(object objectToDelete)
        {
            Map(objectToDelete.GetType());
            return Busy(() => base.Delete(objectToDelete));
        }

        public int DeleteAll(Type type)
        {
            return Busy(() => DeleteAll(Map(type)));
        }

        public new void RunInTransaction(Action action)
        {
            Busy(() =>
            {
                base.RunInTransaction(action);
                return 0;
            });
        }

        /// <summary>
        /// sqlite-net keeps one mapping per type, made by the first call that names it; every entry
        /// point maps the type here first, so the mapping carries the primary key.
        /// </summary>
        private global::SQLite.TableMapping Map(Type type)
        {
            return GetMapping(type, MappingFlags(type, global::SQLite.CreateFlags.None));
        }

        /// <summary>
        /// sqlite-net takes Table, Ignore and Indexed from the attributes that derive from its own,
        /// but a primary key only from its own attribute: a property Id marked PrimaryKey here is
        /// made the key through the implicit key flag.
        /// </summary>
        private static global::SQLite.CreateFlags MappingFlags(Type type, global::SQLite.CreateFlags createFlags)
        {
            var id = type.GetRuntimeProperty("Id");
            if (id != null && id.GetCustomAttribute<PrimaryKeyAttribute>(true) != null)
                return createFlags | global::SQLite.CreateFlags.ImplicitPK;
            return createFlags;
        }

        internal static TResult Busy<TResult>(Func<TResult> action)
        {
            try
            {
                return action();
            }
            catch (global::SQLite.SQLiteException e) when (e.Result == global::SQLite.SQLite3.Result.Busy)
            {
                throw new SQLiteExceptionBusy();
            }
        }
    }
}
