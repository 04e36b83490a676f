/*
 * Holds the login URL returned by the one-time token endpoint.
 */
namespace Kontur.Elba.Mobile.Core.Api.Authentication
{
	public class CreateLoginLinkResult
	{
		public string LoginUrl { get; set; }
	}
}
