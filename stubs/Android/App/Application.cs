// Stand-in for Android.App.Application (Mono.Android): the app process's application object and its context.
using Android.Content;

namespace Android.App
{
	public partial class Application : ContextWrapper
	{
		static Application instance;

		public Application() : base(new ContextImpl())
		{
		}

		/// <summary>The application context, set when the app process starts (Platform.Start).</summary>
		public static Context Context
		{
			get { return instance; }
		}

		internal static Application Instance
		{
			get { return instance; }
			set { instance = value; }
		}

		/// <summary>The theme of [Application(Theme = ...)]; none here.</summary>
		internal static int ApplicationThemeId
		{
			get { return 0; }
		}

		public virtual void OnCreate()
		{
		}
	}
}
