/*
 * Saves a patent entity under a report task identity, or removes one by Guid. Saving needs the
 * task, while removal needs only the id.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
	public interface IMobilePatentEntityApi
	{
		Task Save(MobileTaskIdentity taskIdentity, MobilePatentEntitySaveData patentEntity);
		Task Remove(Guid id);
	}
}
