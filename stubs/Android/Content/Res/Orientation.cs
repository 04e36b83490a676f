// Stand-in for Android.Content.Res.Orientation (Mono.Android): the screen orientation of a configuration.
namespace Android.Content.Res
{
	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2,
		Square = 3,
	}
}
