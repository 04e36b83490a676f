using System.Runtime.CompilerServices;

namespace Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite
{
    /// <summary>
    /// The SQLite library itself: shut down before its database file is replaced, initialised
    /// again afterwards.
    /// </summary>
    public static class SQLite3
    {
        public static global::SQLite.SQLite3.Result Initialize()
        {
            LoadLibrary();
            return (global::SQLite.SQLite3.Result)SQLitePCL.raw.sqlite3_initialize();
        }

        public static global::SQLite.SQLite3.Result Shutdown()
        {
            LoadLibrary();
            return (global::SQLite.SQLite3.Result)SQLitePCL.raw.sqlite3_shutdown();
        }

        /// <summary>
        /// sqlite-net's connection loads the native library when its type is first used.
        /// </summary>
        private static void LoadLibrary()
        {
            RuntimeHelpers.RunClassConstructor(typeof(global::SQLite.SQLiteConnection).TypeHandle);
        }
    }
}
