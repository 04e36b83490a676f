namespace Kontur.Elba.Mobile.Core.Api
{
    /// <summary>
    /// What the server asks the application to do with its local database.
    /// </summary>
    public enum LocalDatabaseAction
    {
        None,

        /// <summary>
        /// Drop the local data, so that it is loaded again from the server.
        /// </summary>
        DowngradeDatabase,

        /// <summary>
        /// Upload the database file.
        /// </summary>
        AnalyticsDatabase,

        /// <summary>
        /// Upload the database file, then drop the local data.
        /// </summary>
        CollectDatabaseForAnalytics
    }
}
