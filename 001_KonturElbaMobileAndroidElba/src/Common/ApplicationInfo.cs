/*
 * Exposes the application version to core code by forwarding to ApplicationVersion.GetVersion.
 */
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.Common;

namespace Kontur.Elba.Mobile.AndroidElba.Common
{
	public class ApplicationInfo : IApplicationInfo
	{
		public string GetVersion()
		{
			return ApplicationVersion.GetVersion();
		}
	}
}
