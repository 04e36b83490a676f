using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Storage;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.AndroidElba.Configuration
{
	public class DatabaseSettingsConfigurator : IServiceConfigurator<DatabaseSettings>
	{
		private readonly IDatabaseFileManager databaseFileManager;

		public DatabaseSettingsConfigurator(IDatabaseFileManager databaseFileManager)
		{
			this.databaseFileManager = databaseFileManager;
		}

		public void Configure(ConfigurationContext context, ServiceConfigurationBuilder<DatabaseSettings> builder)
		{
			var actual = context.Settings<DatabaseSettings>("Database");
			// WAL journaling with synchronous NORMAL lets readers run alongside a writer and syncs
			// less often than FULL. bindAsInterfaces also exposes the instance through its
			// interfaces.
			builder.Bind(new DatabaseSettings
				{
					LogGeneratedRequests = actual.LogGeneratedRequests,
					ExplainQueries = actual.ExplainQueries,
					ConfigStrings = new[] { "PRAGMA journal_mode = WAL", "PRAGMA synchronous = NORMAL" },
					Path = databaseFileManager.FullFileName,
				},
				bindAsInterfaces : true);
		}
	}
}
