// Stand-in for the app's backend server: the reporting endpoints (tasks, self-insurance, patents, SZV-M, DSS sending).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;

namespace StubServer
{
	/// <summary>The calls of the reporting screens; each acts on the caller's organization's tasks.</summary>
	public static class ReportingApi
	{
		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			void Get(string path, Func<Call, object> handler) => routes["GET " + path] = handler;
			void Post(string path, Func<Call, object> handler) => routes["POST " + path] = handler;

			PlannedPaymentsApi.Map(routes);

			// The tax calendar: current tasks (expired, due, future), completed ones by page, the first few for the dashboard.
			Get("MobileTasks/GetCurrentMobileTasks", c => c.State.Reporting.Current(c.Organization().Id, c.QueryBool("includeFutureTasks")));
			Get("MobileTasks/GetCompletedMobileTasks", c => c.State.Reporting.Completed(c.Organization().Id, QueryInt(c, "skip"), QueryInt(c, "take")));
			Get("MobileTasks/GetTopCurrentMobileTasks", c => c.State.Reporting.Top(c.Organization().Id, QueryInt(c, "limit")));

			// Self-insurance contributions: the task's sums as the server computes them, and what the app changes in them.
			Get("MobileSelfInsurance/GetTaskInfo", c => SelfInsuranceInfo.View(c, Task(c)));
			Post("MobileSelfInsurance/SaveSelfContributionPayment", c => Change(c, task =>
			{
				foreach (var saved in c.Body<PromisedContributionSaveData[]>() ?? new PromisedContributionSaveData[0])
					SelfInsuranceInfo.Pay(task.SelfInsurance, saved.Promise?.Type == MobilePromiseType.SelfFfoms ? MobileTaxReceiver.Ffoms : MobileTaxReceiver.Pfr, saved.SelectedSum);
				task.PromisesSaved = true;
			}));
			Post("MobileSelfInsurance/UpdateOverpayments", c => Change(c, task =>
			{
				foreach (var update in c.Body<MobileSelfInsuranceUpdate[]>() ?? new MobileSelfInsuranceUpdate[0])
				{
					var overpayment = task.SelfInsurance.Overpayments.FirstOrDefault(x => x.Type == update.Type);
					if (overpayment == null)
						task.SelfInsurance.Overpayments = task.SelfInsurance.Overpayments.Append(overpayment = new MobileContributionPayment { Type = update.Type }).ToArray();
					overpayment.SavedSum = update.Sum;
				}
			}));
			Post("MobileSelfInsurance/SaveManualTotalSumToPay", c => Change(c, task => task.SelfInsurance.ManualSumToPay = QueryDecimal(c, "totalSum")));
			Post("MobileSelfInsurance/SaveManualYearIncome", c => Change(c, task => task.SelfInsurance.ManualYearIncome = QueryDecimal(c, "manualTotalIncome")));
			Post("MobileSelfInsurance/SetUsnExcess", c => Change(c, task => task.SelfInsurance.UsnExcess.ManualSum = QueryDecimal(c, "excess")));
			Post("MobileSelfInsurance/CompleteTaskWithoutPromises", c => Change(c, task => c.State.Reporting.Complete(task)));
			Post("MobileSelfInsurance/CompleteTaskAndCreatePromises", c => Change(c, task => c.State.Reporting.Complete(task)));
			Post("MobileCovidHelp/Save", c =>
			{
				var answer = c.Body<MobileCovidHelpSaveModel>() ?? throw new ApiException(400, null);
				Change(c, task => task.SelfInsurance.SufferedFfromCovid = answer.Suffered);
				return answer;
			});
			Get("MobileSelfInsurance/IsPaymentOrderAvailable", c =>
			{
				Task(c);
				return PlannedPaymentsApi.UsedNumbers(c, c.QueryGuid("bankAccountId"), QueryInt(c, "firstNumber"), QueryInt(c, "count"), new Guid[0]);
			});
			Get("MobileSelfInsurance/DownloadSber", c => Printing.Pdf(new Printout("Квитанции: " + Task(c).Task.Caption + " за " + Task(c).Task.ReportingPeriod, Orders(c).Length), false, false));
			Get("MobileSelfInsurance/DownloadForBank", c =>
			{
				var task = Task(c);
				return PlannedPaymentsApi.BankFile(c, c.QueryGuid("bankAccountId"), QueryInt(c, "firstNumber"),
					Orders(c).Select(x => x.Purpose).ToArray(), c.Query("type") == "PDF" || c.Query("type") == "Pdf");
			});
			Post("MobileSelfInsurance/StartBankPay", c =>
			{
				var task = Task(c);
				var orders = Orders(c);
				return c.State.BankPays.Start(c.Organization().Id, c.QueryGuid("bankAccountId"), orders.Select((x, i) => (Guid?)null).ToArray(),
					signed => c.State.Reporting.Complete(task));
			});
			Post("MobileSelfInsurance/SavePlannedPayments", c => Change(c, task =>
			{
				foreach (var order in Orders(c))
					c.State.Entities.PlannedPayments.Save(task.OrganizationId, order);
				c.State.Reporting.Complete(task);
			}));
			Post("MobileSelfInsurance/HandlePaymentsSignature", PlannedPaymentsApi.HandlePaymentsSignature);

			// Patents: the tax bases of the task's patents, and the organization's patents (cards) with their periods.
			Post("MobilePatentEntity/Save", c => Change(c, task =>
			{
				var data = c.Body<MobilePatentEntitySaveData>() ?? throw new ApiException(400, null);
				var patents = task.SelfInsurance.MobilePatents;
				var patent = patents.Patents.FirstOrDefault(x => x.Id == data.Id);
				if (patent == null)
					patents.Patents = patents.Patents.Append(patent = new MobilePatentEntity { Id = Guid.NewGuid() }).ToArray();
				patent.TaxBase = data.TaxBase;
				patent.TaxPeriod = data.TaxPeriod;
				patent.Income = data.TaxBase * data.TaxPeriod / 12;
			}));
			Post("MobilePatentEntity/Remove", c =>
			{
				var id = c.QueryGuid("id");
				foreach (var task in c.State.Reporting.Of(c.Organization().Id).Where(x => x.SelfInsurance != null))
					task.SelfInsurance.MobilePatents.Patents = task.SelfInsurance.MobilePatents.Patents.Where(x => x.Id != id).ToArray();
				return null;
			});
			Post("MobilePatentEntry/Create", c => SavePatentEntry(c, true));
			Post("MobilePatentEntry/Save", c => SavePatentEntry(c, false));
			Post("MobilePatentEntry/Remove", c =>
			{
				var id = c.QueryGuid("id");
				if (PatentEntries(c).RemoveAll(x => x.Id == id) == 0)
					throw new ApiException(404, null);
				return null;
			});

			// SZV-M by SMS: the employees, the sending that waits for the code sent by SMS, the sent report.
			Get("MobileSzvm/GetTaskInfo", c =>
			{
				var task = Task(c);
				var phone = c.Organization().Data.Phone;
				return new MobileSzvmTaskInfo
				{
					Status = task.Employees.Count == 0 ? MobileSzvmTaskInfo.TaskStatus.TaskHasNoEmployees : MobileSzvmTaskInfo.TaskStatus.ReadyToSend,
					Phone = string.IsNullOrEmpty(phone) ? "+7 900 000-00-00" : phone,
					Employees = task.Employees.Select(x => new MobileSzvmTaskInfo.Employee { Surname = x.Surname, Name = x.Name, Patronymic = x.Patronymic }).ToArray()
				};
			});
			Post("MobileSzvm/BeginSend", c =>
			{
				var task = Task(c);
				if (task.Task.Completed || task.Employees.Count == 0)
					return new MobileBeginSendReportResult { Status = MobileBeginSendReportResult.BeginSendStatus.TaskRejectedOrNotExists };
				task.SzvmSaga = Guid.NewGuid().ToString("N");
				task.SzvmCode = Accounts.NewSmsCode();
				return new MobileBeginSendReportResult { Status = MobileBeginSendReportResult.BeginSendStatus.Success, Saga = task.SzvmSaga };
			});
			Post("MobileSzvm/EndSend", c =>
			{
				var task = Task(c);
				if (task.SzvmSaga == null || task.SzvmSaga != c.BodyText())
					return new MobileEndSendReportResult { Result = MobileEndSendReportResult.ResultType.NeedNewCode };
				if (task.SzvmCode != (c.Query("code") ?? "").Trim())
					return new MobileEndSendReportResult { Result = MobileEndSendReportResult.ResultType.WrongCode };
				task.SzvmSaga = task.SzvmCode = null;
				Sent(c.State, task, c.BaseUrl);
				return new MobileEndSendReportResult { Result = MobileEndSendReportResult.ResultType.Success, SentReportUrl = task.SentReportUrl };
			});
			Post("MobileSzvm/ResendCode", c =>
			{
				var saga = c.BodyText();
				var task = c.State.Reporting.Of(c.Organization().Id).FirstOrDefault(x => x.SzvmSaga != null && x.SzvmSaga == saga);
				if (task == null)
					return new MobileBeginSendReportResult { Status = MobileBeginSendReportResult.BeginSendStatus.TaskRejectedOrNotExists };
				task.SzvmCode = Accounts.NewSmsCode();
				return new MobileBeginSendReportResult { Status = MobileBeginSendReportResult.BeginSendStatus.Success, Saga = saga };
			});

			// SZV-M by DSS: the employees, and the sending saga that waits for the cloud signature in myDSS.
			Get("MobileSzvm/GetTaskInfoDSS", c =>
			{
				var task = Task(c);
				return task.Employees.Count == 0
					? new MobileSzvmTaskInfoDss
					{
						Status = MobileSzvmTaskInfoDss.TaskStatus.Error,
						Error = new MobileSzvmTaskInfoDss.ErrorInfo { Title = "В отчёте нет сотрудников", AdditionalDescription = "Добавьте сотрудников в веб-версии Эльбы" }
					}
					: new MobileSzvmTaskInfoDss
					{
						Status = MobileSzvmTaskInfoDss.TaskStatus.Ok,
						Employees = task.Employees.Select(x => new MobileSzvmTaskInfoDss.Employee { Fio = string.Join(" ", new[] { x.Surname, x.Name, x.Patronymic }.Where(n => !string.IsNullOrEmpty(n))), PolicyNumber = x.Snils }).ToArray()
					};
			});
			Post("MobileDssSendReport/GetAlreadyStartedSaga", c =>
			{
				var task = Task(c);
				return c.State.DssSagas.Running(task.OrganizationId, DcType(c), task.Subject)?.BeginResult();
			});
			Post("MobileDssSendReport/BeginSend", c =>
			{
				var task = Task(c);
				var running = c.State.DssSagas.Running(task.OrganizationId, DcType(c), task.Subject);
				if (running != null)
					return running.BeginResult();
				var organization = c.Organization().Data;
				var baseUrl = c.BaseUrl;
				var owner = string.Join(" ", new[] { organization.Surname, organization.Name, organization.Patronymic }.Where(x => !string.IsNullOrEmpty(x)));
				return c.State.DssSagas.Start(task.OrganizationId, DcType(c), task.Subject, owner.Length > 0 ? owner : organization.OrganizationShortName, saga => Sent(c.State, task, baseUrl)).BeginResult();
			});
			Post("MobileDssSendReport/CancelSaga", c => c.State.DssSagas.Cancel(c.State.DssSagas.Find(c.Organization().Id, c.QueryGuid("dssSagaId"))));
			Get("MobileDssSendReport/GetSendingStatus", c => c.State.DssSagas.Find(c.Organization().Id, c.QueryGuid("dssSagaId")).Status());
		}

		/// <summary>The task the call's query names, of the caller's organization.</summary>
		private static ReportingTaskRecord Task(Call c)
		{
			return c.State.Reporting.Find(c.Organization().Id, c);
		}

		/// <summary>The payment orders of the task's sum to pay.</summary>
		private static MobilePlannedPayment[] Orders(Call c)
		{
			var task = Task(c);
			return SelfInsuranceInfo.Orders(task, SelfInsuranceInfo.Compute(c.State, task));
		}

		private static object Change(Call c, Action<ReportingTaskRecord> change)
		{
			var task = Task(c);
			if (task.SelfInsurance == null && task.Kind == ReportingTaskKind.SelfInsurance)
				throw new ApiException(400, null);
			change(task);
			return null;
		}

		/// <summary>The report is sent: it gets its link and its task is done.</summary>
		private static void Sent(ServerState state, ReportingTaskRecord task, string baseUrl)
		{
			task.SentReportUrl = baseUrl + "/Reports/Sent?" + task.Subject;
			task.Task.ReportStatus = MobileSentReportStatus.Sent;
			task.Task.ReportStatusDescription = "Отчёт отправлен";
			state.Reporting.Complete(task);
		}

		private static MobileDCType DcType(Call c)
		{
			return Enum.TryParse<MobileDCType>(c.Query("dcType"), out var type) ? type : throw new ApiException(400, null);
		}

		private static List<MobilePatentEntry> PatentEntries(Call c)
		{
			return c.State.Reporting.PatentsOf(c.Organization().Id);
		}

		private static object SavePatentEntry(Call c, bool create)
		{
			var data = c.Body<MobilePatentEntrySaveData>() ?? throw new ApiException(400, null);
			if (data.StartDate > data.EndDate)
				throw new ApiException(400, "Начало действия патента не может быть позже его окончания");
			var entries = PatentEntries(c);
			var entry = create ? null : entries.FirstOrDefault(x => x.Id == data.Id) ?? throw new ApiException(404, null);
			if (entry == null)
				entries.Add(entry = new MobilePatentEntry { Id = data.Id ?? Guid.NewGuid() });
			entry.Name = string.IsNullOrWhiteSpace(data.Name) ? "Патент " + entries.Count : data.Name;
			entry.StartDate = data.StartDate;
			entry.EndDate = data.EndDate;
			entry.TaxBase = data.TaxBase;
			return null;
		}

		private static int QueryInt(Call c, string name)
		{
			return int.TryParse(c.Query(name), out var value) ? value : throw new ApiException(400, null);
		}

		/// <summary>A sum as the app writes it (a dot before the kopecks); none is null.</summary>
		private static decimal? QueryDecimal(Call c, string name)
		{
			var text = c.Query(name);
			if (string.IsNullOrEmpty(text))
				return null;
			return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : throw new ApiException(400, null);
		}
	}

	/// <summary>
	/// The self-insurance sums of a task: the fixed contributions, 1% of the year's income above 300 000 (up to the
	/// limit; the year's USN excess lowers the income), less what was paid and the overpayments. The task waits at the step the test gave it (a COVID answer,
	/// promised contributions) until the app answers it, and at its patents while one has no tax base.
	/// </summary>
	public static class SelfInsuranceInfo
	{
		public const decimal IncomeWithoutFloat = 300000;

		/// <summary>The info with every list the app reads (none given: no sums yet).</summary>
		public static MobileSelfInsuranceTaskInfo Complete(MobileSelfInsuranceTaskInfo info)
		{
			info = info == null ? new MobileSelfInsuranceTaskInfo() : Json.Copy(info);
			info.FixedContributions = info.FixedContributions ?? new MobileContributionFixedPayment[0];
			info.Overpayments = info.Overpayments ?? new MobileContributionPayment[0];
			info.Payments = info.Payments ?? new MobileContributionFixedPayment[0];
			info.PaymentsMax = info.PaymentsMax ?? info.FixedContributions;
			info.MobilePatents = info.MobilePatents ?? new MobilePatents();
			info.MobilePatents.Patents = info.MobilePatents.Patents ?? new MobilePatentEntity[0];
			info.MobilePatents.Cards = info.MobilePatents.Cards ?? new MobilePatentEntry[0];
			info.UsnExcess = info.UsnExcess ?? new MobileUsnExcess();
			info.UMoneyPayments = info.UMoneyPayments ?? new MobileSelfInsuranceUMoneyPayment[0];
			info.QrCodePayments = info.QrCodePayments ?? new MobileQrCodePayment[0];
			return info;
		}

		/// <summary>A payment towards the contributions of the year.</summary>
		public static void Pay(MobileSelfInsuranceTaskInfo info, MobileTaxReceiver type, decimal sum)
		{
			if (sum <= 0)
				return;
			info.Payments = info.Payments.Append(new MobileContributionFixedPayment { Type = type, Sum = sum }).ToArray();
		}

		/// <summary>The task's info as the app gets it: the sums worked out, and the organization's banks.</summary>
		public static MobileSelfInsuranceTaskInfo View(Call c, ReportingTaskRecord task)
		{
			var info = Compute(c.State, task);
			info.BanksInformation = PlannedPaymentsApi.BanksInformation(c);
			return info;
		}

		/// <summary>The task's info with its sums worked out from what it holds and the organization's patents of the year.</summary>
		public static MobileSelfInsuranceTaskInfo Compute(ServerState state, ReportingTaskRecord task)
		{
			var info = Json.Copy(task.SelfInsurance ?? throw new ApiException(400, null));
			var year = task.Task.Identity.Year;
			info.MobilePatents.UseCards = year >= 2021;
			state.Reporting.PatentEntries.TryGetValue(task.OrganizationId, out var entries);
			info.MobilePatents.Cards = (entries ?? new List<MobilePatentEntry>())
				.Where(x => x.StartDate.Year <= year && x.EndDate.Year >= year)
				.Select(x =>
				{
					var card = Json.Copy(x);
					card.Income = (card.TaxBase ?? 0) * MonthsIn(card, year) / 12;
					return card;
				})
				.ToArray();
			// The income by USN is the year's incoming money lines; the year's income adds it to the income the server knew.
			info.UsnIncome = state.Entities.KdrLines.All(task.OrganizationId).Where(x => !x.Deleted && !x.IsCredit && x.Date.Year == year).Sum(x => x.Sum);
			info.AutoYearIncome += info.UsnIncome.Value;
			var patentsIncome = info.MobilePatents.UseCards ? info.MobilePatents.Cards.Sum(x => x.Income) : info.MobilePatents.Patents.Sum(x => x.Income);
			// The minimal USN tax paid above the computed one last year counts against this year's income.
			var income = (info.ManualYearIncome ?? info.AutoYearIncome) + patentsIncome - (info.UsnExcess.ManualSum ?? info.UsnExcess.AutoSum);
			if (info.PfrInsuranceFloatLimit > 0)
				info.PfrInsuranceFloat = Math.Min(info.PfrInsuranceFloatLimit, Math.Max(0, Math.Round((income - IncomeWithoutFloat) / 100, 2)));
			var total = info.FixedContributions.Sum(x => x.Sum) + info.PfrInsuranceFloat;
			info.PaidLimitedByCalculatedTotal = Math.Min(total, info.Payments.Sum(x => x.Sum));
			info.MaxSumToPay = Math.Max(0, total - info.PaidLimitedByCalculatedTotal);
			info.AutomaticCalculatedSum = Math.Max(0, info.MaxSumToPay - info.Overpayments.Sum(x => x.SavedSum));
			info.MinSumToPay = Math.Min(info.MinSumToPay, info.MaxSumToPay);
			info.PaymentOrderCount = Orders(task, info).Length;
			info.Status = task.SelfInsuranceStep == MobileSelfInsuranceTaskInfo.TaskStatus.FAILED ? MobileSelfInsuranceTaskInfo.TaskStatus.FAILED
				: task.SelfInsuranceStep == MobileSelfInsuranceTaskInfo.TaskStatus.COVID && info.SufferedFfromCovid == null ? MobileSelfInsuranceTaskInfo.TaskStatus.COVID
				: info.MobilePatents.UseCards && info.MobilePatents.Cards.Any(x => x.TaxBase == null || x.TaxBase <= 0) ? MobileSelfInsuranceTaskInfo.TaskStatus.PATENTS
				: task.SelfInsuranceStep == MobileSelfInsuranceTaskInfo.TaskStatus.HAS_PROMISES && !task.PromisesSaved ? MobileSelfInsuranceTaskInfo.TaskStatus.HAS_PROMISES
				: MobileSelfInsuranceTaskInfo.TaskStatus.NORMAL;
			return info;
		}

		private static int MonthsIn(MobilePatentEntry entry, int year)
		{
			var start = entry.StartDate.Year < year ? 1 : entry.StartDate.Month;
			var end = entry.EndDate.Year > year ? 12 : entry.EndDate.Month;
			return Math.Max(0, end - start + 1);
		}

		/// <summary>The payment orders the sum to pay makes: the pension part and the medical part, each when above zero.</summary>
		public static MobilePlannedPayment[] Orders(ReportingTaskRecord task, MobileSelfInsuranceTaskInfo info)
		{
			var sum = info.ManualSumToPay ?? info.AutomaticCalculatedSum;
			var medical = Math.Min(sum, info.FixedContributions.Where(x => x.Type == MobileTaxReceiver.Ffoms).Sum(x => x.Sum));
			return new[] { ("Страховые взносы на ОПС", sum - medical), ("Страховые взносы на ОМС", medical) }
				.Where(x => x.Item2 > 0)
				.Select(x => new MobilePlannedPayment
				{
					Id = Guid.NewGuid(),
					OrganizationId = task.OrganizationId,
					Sum = x.Item2,
					Purpose = x.Item1 + " за " + task.Task.ReportingPeriod,
					Date = DateTime.Today
				})
				.ToArray();
		}
	}
}
