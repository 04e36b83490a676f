/*
 * Requests a new one-time token, returned as a login-link result.
 */
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Api.Authentication
{
	public interface IOneTimeTokenApi
	{
		Task<CreateLoginLinkResult> GenerateToken();
	}
}
