// Stand-in for the DI container used by the app: settings and profile handed to configurators.
using System;

namespace SimpleContainer.Configuration
{
	public class ConfigurationContext
	{
		private readonly Func<Type, string, object> settingsReader;
		private readonly Type profile;

		internal ConfigurationContext(Func<Type, string, object> settingsReader, Type profile)
		{
			this.settingsReader = settingsReader;
			this.profile = profile;
		}

		/// <summary>The settings of type T, read with no key (the reader picks the section from the type).</summary>
		public T Settings<T>()
		{
			return (T)settingsReader(typeof(T), null);
		}

		/// <summary>The settings of type T under the given key.</summary>
		public T Settings<T>(string key)
		{
			return (T)settingsReader(typeof(T), key);
		}

		public bool ProfileIs<TProfile>()
		{
			return profile != null && typeof(TProfile).IsAssignableFrom(profile);
		}
	}
}
