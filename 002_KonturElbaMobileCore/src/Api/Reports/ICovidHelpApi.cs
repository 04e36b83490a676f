/*
 * Saves the help form's view data for the report task identified by a task identity.
 */
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
	public interface ICovidHelpApi
	{
		Task Save(MobileTaskIdentity taskIdentity, MobileCovidHelpSaveModel viewData);
	}
}
