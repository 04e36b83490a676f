/*
 * Creates or saves a patent entry from the same save-data contract, or removes one by Guid.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
	public interface IMobilePatentEntryApi
	{
		Task Save(MobilePatentEntrySaveData patentEntry);
		Task Create(MobilePatentEntrySaveData patentEntry);
		Task Remove(Guid id);
	}
}
