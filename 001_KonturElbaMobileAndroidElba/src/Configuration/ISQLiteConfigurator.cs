/*
 * Tells the container to resolve ISQLite with the SQLiteDatabase implementation, with
 * bindAsInterfaces set to false.
 */
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Shared.Storage;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.AndroidElba.Configuration
{
    public class ISQLiteConfigurator : IServiceConfigurator<ISQLite>
    {
        public void Configure(ConfigurationContext context, ServiceConfigurationBuilder<ISQLite> builder)
        {
            builder.Bind<SQLiteDatabase>(bindAsInterfaces: false);
        }
    }
}
