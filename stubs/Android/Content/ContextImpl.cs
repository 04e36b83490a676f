// Stand-in for the platform's own context implementation (android.app.ContextImpl): the base context of the application, activities and services.
namespace Android.Content
{
	internal sealed class ContextImpl : Context
	{
	}
}
