// Stand-in for the DI container used by the app: a class that configures how service T is built.
namespace SimpleContainer.Configuration
{
	/// <summary>
	/// Found among the scanned types and built by the container; Configure runs once per container,
	/// the first time T is needed.
	/// </summary>
	public interface IServiceConfigurator<T>
	{
		void Configure(ConfigurationContext context, ServiceConfigurationBuilder<T> builder);
	}
}
