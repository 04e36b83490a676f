/*
 * Asynchronously asks the server whether the current session is still alive.
 */
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Api.Authentication
{
	public interface IMobileAuthenticationTestApi
	{
		Task<bool> SessionIsAlive();
	}
}
