// Stand-in for the DI container used by the app: services that want a call once they are built.
namespace SimpleContainer.Interface
{
	public interface IInitializable
	{
		/// <summary>Called by the container once, right after it has built the object.</summary>
		void Initialize();
	}
}
