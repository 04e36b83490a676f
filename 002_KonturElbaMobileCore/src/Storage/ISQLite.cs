using System;
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// The SQLite file itself: tables, raw SQL and the shared connection.
    /// </summary>
    public interface ISQLite : IDisposable
    {
        ITableQuery<T> Table<T>() where T : Entity;
        void Save<T>(T data) where T : Entity;
        void Delete<T>(T objectToDelete) where T : Entity;
        void Truncate(Type type);
        void CreateTable(Type type);
        int Execute(string query, params object[] args);
        List<T> Query<T>(string query, params object[] args);
        T ExecuteScalar<T>(string query, params object[] args);
        void Flush();
    }
}
