/*
 * Contract giving read-only access to the mobile API version in use.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;

namespace Kontur.Elba.Mobile.Core.Configuration
{
	public interface ICurrentApiVersionProvider
	{
		MobileApiVersion ApiVersion { get; }
	}
}
