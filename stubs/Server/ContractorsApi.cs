// Stand-in for the app's backend server: the contractor endpoints (registry lookup, bank directory, contractors, groups, bank accounts, reconciliation acts).
using System;
using System.Collections.Generic;
using System.Linq;

namespace StubServer
{
	public static class ContractorsApi
	{
		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			void Post(string path, Func<Call, object> handler) => routes["POST " + path] = handler;

			// The registry's requisites for the INN, as contractors not saved yet (#126).
			Post("MobileFindOrganizationRequisites/FindContractor", c =>
			{
				c.RequireAccount();
				return c.State.Registry.FindByInn(c.Query("inn")).Select(x => x.ToContractor()).ToArray();
			});
			// The bank directory by BIK or name (#114).
			Post("MobileReference/FindBankAccounts", c =>
			{
				c.RequireAccount();
				return c.State.Banks.Find(c.Query("pattern"));
			});
		}
	}
}
