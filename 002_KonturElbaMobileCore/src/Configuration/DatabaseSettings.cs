/*
 * Holds database settings: a path, configuration strings, and flags for logging generated requests
 * and explaining queries.
 */
namespace Kontur.Elba.Mobile.Core.Configuration
{
    public class DatabaseSettings
    {
        public string Path { get; set; }
        public string[] ConfigStrings { get; set; }
        public bool LogGeneratedRequests { get; set; }
        public bool ExplainQueries { get; set; }
    }
}
