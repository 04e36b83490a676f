/*
 * Holds the support contact address as a compile-time constant.
 */
namespace Kontur.Elba.Mobile.Core.Common
{
	public static class SupportEmail
	{
		public const string Email = "support@helpdesk.example";
	}
}
