// Stand-in for the app's backend server: the reporting endpoints (tasks, self-insurance, patents, SZV-M, DSS sending).
using System;
using System.Collections.Generic;

namespace StubServer
{
	/// <summary>The calls of the reporting screens; each acts on the caller's organization's tasks.</summary>
	public static class ReportingApi
	{
		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			void Get(string path, Func<Call, object> handler) => routes["GET " + path] = handler;

			// The tax calendar: current tasks (expired, due, future), completed ones by page, the first few for the dashboard.
			Get("MobileTasks/GetCurrentMobileTasks", c => c.State.Reporting.Current(c.Organization().Id, c.QueryBool("includeFutureTasks")));
			Get("MobileTasks/GetCompletedMobileTasks", c => c.State.Reporting.Completed(c.Organization().Id, QueryInt(c, "skip"), QueryInt(c, "take")));
			Get("MobileTasks/GetTopCurrentMobileTasks", c => c.State.Reporting.Top(c.Organization().Id, QueryInt(c, "limit")));
		}

		private static int QueryInt(Call c, string name)
		{
			return int.TryParse(c.Query(name), out var value) ? value : throw new ApiException(400, null);
		}
	}
}
