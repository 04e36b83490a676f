using Kontur.Elba.Mobile.Core.Configuration;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.AndroidElba.Configuration
{
	/// <summary>
	/// The endpoint settings the app was started with, for the services that take them (the chat's
	/// client builds its address from them).
	/// </summary>
	public class ElbaEndpointSettingsConfigurator : IServiceConfigurator<ElbaEndpointSettings>
	{
		public void Configure(ConfigurationContext context, ServiceConfigurationBuilder<ElbaEndpointSettings> builder)
		{
			builder.Bind(context.Settings<ElbaEndpointSettings>());
		}
	}
}
