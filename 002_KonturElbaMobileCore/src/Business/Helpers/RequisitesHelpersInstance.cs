/*
 * Instance version of the requisites navigation. It keeps the link helper, device info and
 * endpoint given to the constructor, so callers pass only the optional URL suffix.
 * GoToConfigurationOfRequisites branches the same way as the static RequisitesHelpers method.
 */
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
	public class RequisitesHelpersInstance
	{
		private readonly ElbaWebLinkHelper elbaWebLinkHelper;
		private readonly IDeviceInfo deviceInfo;
		private readonly ElbaEndpoint elbaEndpoint;

		public RequisitesHelpersInstance(ElbaWebLinkHelper elbaWebLinkHelper, IDeviceInfo deviceInfo, ElbaEndpoint elbaEndpoint)
		{
			this.elbaWebLinkHelper = elbaWebLinkHelper;
			this.deviceInfo = deviceInfo;
			this.elbaEndpoint = elbaEndpoint;
		}

		// Page requisites
		public IActionResult GoToConfigurationOfRequisites(string urlAdditionalConfig = "")
		{
			// Older Android clients get an absolute URL, and all others get a lambda that builds
			// the web link when the result runs it.
			if (deviceInfo.IsOldUrlAndroid())
			{
				var url = elbaEndpoint.GetBaseServerUrl() + "/Requisites/Requisites" + urlAdditionalConfig.EmptyIfNull();
				return new GoToUrlActionResult(url);
			}
			else
			{
				return new GoToUrlActionResult(() => elbaWebLinkHelper.Get("name=Requisites" + urlAdditionalConfig.EmptyIfNull()));
			}
		}
	}
}
