// Stand-in for the DI container used by the app: marker for the profile types the container runs under.
namespace SimpleContainer.Configuration
{
	public interface IProfile
	{
	}
}
