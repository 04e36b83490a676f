// Stand-in for the app's backend server: the reporting tasks (tax calendar) of each organization, made by a test-only call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Reporting;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace StubServer
{
	public partial class ServerState
	{
		public ReportingTasks Reporting { get; } = new ReportingTasks();
	}

	/// <summary>What a task asks of the organization: the app does self-insurance and SZV-M itself; any other task it sends to the web.</summary>
	public enum ReportingTaskKind
	{
		Other,
		SelfInsurance,
		Szvm
	}

	public enum ReportingTaskState
	{
		Actual,
		Expired,
		Future,
		Completed
	}

	/// <summary>An employee of an SZV-M report; the SNILS may be missing.</summary>
	public class ReportingEmployee
	{
		public string Surname { get; set; }
		public string Name { get; set; }
		public string Patronymic { get; set; }
		public string Snils { get; set; }
	}

	/// <summary>A task as a test makes it: its kind, period (year, and month for a monthly report), state, and the data its kind needs.</summary>
	public class ReportingTaskSpec
	{
		public ReportingTaskKind Kind { get; set; }
		public int Year { get; set; }
		public int Month { get; set; }
		public ReportingTaskState State { get; set; }
		/// <summary>Null gives the kind's usual caption.</summary>
		public string Caption { get; set; }
		/// <summary>Self-insurance: the sums, overpayments, incomes and status as the server computed them.</summary>
		public MobileSelfInsuranceTaskInfo SelfInsurance { get; set; }
		/// <summary>SZV-M: the employees the report lists.</summary>
		public ReportingEmployee[] Employees { get; set; }
	}

	/// <summary>A task the server holds, with the data its kind's calls read and change.</summary>
	public class ReportingTaskRecord
	{
		public Guid OrganizationId { get; set; }
		public ReportingTaskKind Kind { get; set; }
		public MobileTask Task { get; set; }
		public MobileSelfInsuranceTaskInfo SelfInsurance { get; set; }
		public List<ReportingEmployee> Employees { get; set; } = new List<ReportingEmployee>();
		/// <summary>The link of the report once sent.</summary>
		public string SentReportUrl { get; set; }
	}

	/// <summary>
	/// The reporting tasks of every organization. A task is found by the query the app sends for it (task, year,
	/// month); completing it moves it from the current lists to the completed one. An organization has the features
	/// of the kinds of tasks it holds (OnlineSelfInsurance, Szvm), and the certificate a test gave it.
	/// </summary>
	public class ReportingTasks
	{
		private static readonly string[] Months = CultureInfo.GetCultureInfo("ru-RU").DateTimeFormat.MonthNames;
		private readonly List<ReportingTaskRecord> tasks = new List<ReportingTaskRecord>();
		private readonly Dictionary<Guid, MobileCertificateType> certificates = new Dictionary<Guid, MobileCertificateType>();

		public ReportingTaskRecord Add(Guid organizationId, ReportingTaskSpec spec)
		{
			var name = spec.Kind == ReportingTaskKind.Other ? "Report" : spec.Kind.ToString();
			if (tasks.Any(x => x.OrganizationId == organizationId && x.Task.Identity.Name == name && x.Task.Identity.Year == spec.Year && x.Task.Identity.Month == spec.Month))
				throw new ApiException(409, null, "the organization has this task already");
			var period = spec.Month > 0 ? Months[spec.Month - 1].ToLowerInvariant() + " " + spec.Year : spec.Year + " год";
			var caption = spec.Caption ?? (spec.Kind == ReportingTaskKind.SelfInsurance ? "Страховые взносы за " + period
				: spec.Kind == ReportingTaskKind.Szvm ? "СЗВ-М за " + period
				: "Декларация по УСН за " + period);
			var today = DateTime.Today;
			var record = new ReportingTaskRecord
			{
				OrganizationId = organizationId,
				Kind = spec.Kind,
				SelfInsurance = spec.SelfInsurance,
				Employees = (spec.Employees ?? new ReportingEmployee[0]).ToList(),
				Task = new MobileTask
				{
					OrganizationId = organizationId,
					Caption = caption,
					Authority = spec.Kind == ReportingTaskKind.Szvm ? "ПФР" : "ФНС",
					ReportingPeriod = period,
					HasDeliveryPeriod = true,
					DeliveryPeriod = spec.State == ReportingTaskState.Future
						? new MobilePeriod { StartDate = today.AddDays(30), EndDate = today.AddDays(60) }
						: spec.State == ReportingTaskState.Expired
							? new MobilePeriod { StartDate = today.AddDays(-30), EndDate = today.AddDays(-5) }
							: new MobilePeriod { StartDate = today.AddDays(-10), EndDate = today.AddDays(10) },
					Expired = spec.State == ReportingTaskState.Expired,
					Future = spec.State == ReportingTaskState.Future,
					ReportingMode = spec.Kind == ReportingTaskKind.SelfInsurance ? MobileTaskReportingMode.Mobile
						: spec.Kind == ReportingTaskKind.Szvm ? MobileTaskReportingMode.MobileOrEmployers
						: MobileTaskReportingMode.Reporting,
					Identity = new MobileTaskIdentity
					{
						Name = name,
						Year = spec.Year,
						Month = spec.Month,
						TaskKey = name + "-" + spec.Year + "-" + spec.Month,
						LongDescription = caption,
						MobileTaskIdentityUrlParts = new[]
						{
							new MobileTaskIdentityUrlPart { Name = "task", Value = name },
							new MobileTaskIdentityUrlPart { Name = "year", Value = spec.Year.ToString(CultureInfo.InvariantCulture) },
							new MobileTaskIdentityUrlPart { Name = "month", Value = spec.Month.ToString(CultureInfo.InvariantCulture) }
						}
					}
				}
			};
			record.Task.Url = "/Reports/Task?task=" + name + "&year=" + spec.Year + "&month=" + spec.Month;
			tasks.Add(record);
			if (spec.State == ReportingTaskState.Completed)
				Complete(record);
			return record;
		}

		public IEnumerable<ReportingTaskRecord> Of(Guid organizationId)
		{
			return tasks.Where(x => x.OrganizationId == organizationId);
		}

		/// <summary>The organization's task that the call's query names (task, year, month); 404 when there is none.</summary>
		public ReportingTaskRecord Find(Guid organizationId, Call call)
		{
			int.TryParse(call.Query("year"), out var year);
			int.TryParse(call.Query("month"), out var month);
			return Of(organizationId).FirstOrDefault(x => x.Task.Identity.Name == call.Query("task") && x.Task.Identity.Year == year && x.Task.Identity.Month == month)
				?? throw new ApiException(404, null, "no such task");
		}

		/// <summary>The task is done: it leaves the current lists for the completed one.</summary>
		public void Complete(ReportingTaskRecord record)
		{
			record.Task.Completed = true;
			record.Task.Expired = false;
			record.Task.Future = false;
			record.Task.CompletionDate = DateTime.Now;
		}

		public GetCurrentMobileTasksResult Current(Guid organizationId, bool includeFutureTasks)
		{
			var current = Of(organizationId).Select(x => x.Task).Where(x => !x.Completed).ToArray();
			return new GetCurrentMobileTasksResult
			{
				ExpiredTasks = current.Where(x => x.Expired).ToArray(),
				ActualTasks = current.Where(x => !x.Expired && !x.Future).ToArray(),
				FutureTasks = includeFutureTasks ? current.Where(x => x.Future && !x.Expired).ToArray() : new MobileTask[0]
			};
		}

		/// <summary>Completed tasks, the last completed first, a page at a time.</summary>
		public GetCompletedMobileTasksResult Completed(Guid organizationId, int skip, int take)
		{
			var completed = Of(organizationId).Select(x => x.Task).Where(x => x.Completed).OrderByDescending(x => x.CompletionDate).ToArray();
			return new GetCompletedMobileTasksResult
			{
				Tasks = completed.Skip(skip).Take(take).ToArray(),
				HasMoreTasks = completed.Length > skip + take
			};
		}

		/// <summary>The first current tasks: expired ones, then those due now.</summary>
		public MobileTask[] Top(Guid organizationId, int limit)
		{
			var current = Current(organizationId, false);
			return current.ExpiredTasks.Concat(current.ActualTasks).Take(limit).ToArray();
		}

		public MobileToggledFeature[] Features(Guid organizationId)
		{
			var kinds = Of(organizationId).Select(x => x.Kind).ToArray();
			var features = new List<MobileToggledFeature>();
			if (kinds.Contains(ReportingTaskKind.SelfInsurance))
				features.Add(MobileToggledFeature.OnlineSelfInsurance);
			if (kinds.Contains(ReportingTaskKind.Szvm))
				features.Add(MobileToggledFeature.Szvm);
			return features.ToArray();
		}

		public bool ShowTasks(Guid organizationId)
		{
			return Of(organizationId).Any();
		}

		public MobileCertificateType? CertificateOf(Guid organizationId)
		{
			return certificates.TryGetValue(organizationId, out var type) ? type : (MobileCertificateType?)null;
		}

		public void SetCertificate(Guid organizationId, MobileCertificateType type)
		{
			certificates[organizationId] = type;
		}
	}

	public sealed partial class BackendServer
	{
		/// <summary>
		/// Gives the organization a reporting task (kind, period, state, and the self-insurance sums or SZV-M
		/// employees the kind needs); returns it as the app will get it.
		/// </summary>
		public MobileTask AddReportingTask(Guid organizationId, ReportingTaskSpec spec)
		{
			lock (State)
			{
				var organization = State.Organizations.Find(organizationId) ?? throw new ApiException(404, null);
				return Json.Copy(State.Reporting.Add(organization.Id, spec).Task);
			}
		}

		/// <summary>The organization's tasks with the data the app's calls changed.</summary>
		public ReportingTaskRecord[] GetReportingTasks(Guid organizationId)
		{
			lock (State)
				return Json.Copy(State.Reporting.Of(organizationId).ToArray());
		}

		/// <summary>The certificate the organization signs reports with (Dss: the cloud signature in the myDSS app).</summary>
		public void SetCertificate(Guid organizationId, MobileCertificateType type)
		{
			lock (State)
				State.Reporting.SetCertificate((State.Organizations.Find(organizationId) ?? throw new ApiException(404, null)).Id, type);
		}

		/// <summary>/stub/reporting/{organizationId}/tasks (GET, or POST with the spec as JSON) and /certificate?type=Dss (POST).</summary>
		private object ReportingAdmin(string method, string[] segments, Call call)
		{
			if (segments.Length == 3 && Guid.TryParse(segments[1], out var organizationId))
			{
				if (segments[2] == "tasks" && method == "GET")
					return GetReportingTasks(organizationId);
				if (segments[2] == "tasks" && method == "POST")
					return AddReportingTask(organizationId, call.Body<ReportingTaskSpec>() ?? new ReportingTaskSpec());
				if (segments[2] == "certificate" && method == "POST")
				{
					SetCertificate(organizationId, Parse<MobileCertificateType>(call.Query("type")));
					return null;
				}
			}
			throw new ApiException(404, null);
		}
	}
}
