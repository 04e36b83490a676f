// Stand-in for the app's backend server: planned payments (payment orders) and paying them through a bank, for the planned payments and the self-insurance task.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace StubServer
{
	public partial class ServerState
	{
		public BankPays BankPays { get; } = new BankPays();
	}

	/// <summary>Payment orders handed to a bank: the ticket the app polls, the orders, and what their signature does.</summary>
	public class BankPay
	{
		public string Ticket { get; set; }
		public Guid OrganizationId { get; set; }
		public Guid BankAccountId { get; set; }
		public MobileBankPayResultProcessedPayment[] Payments { get; set; }
		public Action<int> OnSigned { get; set; }
	}

	/// <summary>
	/// The orders sent to the banks, and the banks that are integrated with the organization's accounts (a test says
	/// which, and whether the bank takes the signature on its own page).
	/// </summary>
	public class BankPays
	{
		private readonly Dictionary<string, BankPay> pays = new Dictionary<string, BankPay>();

		/// <summary>The accounts whose bank signs the orders on its page.</summary>
		public HashSet<Guid> SigningAccounts { get; } = new HashSet<Guid>();

		public string Start(Guid organizationId, Guid bankAccountId, Guid?[] plannedPaymentIds, Action<int> onSigned)
		{
			var pay = new BankPay
			{
				Ticket = Guid.NewGuid().ToString("N"),
				OrganizationId = organizationId,
				BankAccountId = bankAccountId,
				Payments = plannedPaymentIds.Select(x => new MobileBankPayResultProcessedPayment { PlannedPaymentId = x, RemoteId = Guid.NewGuid().ToString("N"), IsSucceeded = true }).ToArray(),
				OnSigned = onSigned
			};
			pays[pay.Ticket] = pay;
			return pay.Ticket;
		}

		public BankPay Find(Guid organizationId, string ticket)
		{
			return ticket != null && pays.TryGetValue(ticket, out var pay) && pay.OrganizationId == organizationId ? pay : throw new ApiException(404, null);
		}

		/// <summary>The orders (by their bank ids) that the bank's page can sign.</summary>
		public BankPay WithPayment(Guid organizationId, string remoteId)
		{
			return pays.Values.FirstOrDefault(x => x.OrganizationId == organizationId && x.Payments.Any(p => p.RemoteId == remoteId));
		}
	}

	public static class PlannedPaymentsApi
	{
		public const string BankSite = "https://online.bank.example/";

		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			void Get(string path, Func<Call, object> handler) => routes["GET " + path] = handler;
			void Post(string path, Func<Call, object> handler) => routes["POST " + path] = handler;

			Post("MobilePlannedPayment/MakePlannedPaymentPaid", c =>
			{
				var request = c.Body<MakePlannedPaymentPaidRequest>() ?? throw new ApiException(400, null);
				var payment = Find(c, request.PlannedPaymentId);
				payment.Status = MobilePlannedPaymentStatus.Paid;
				payment.BankAccountId = request.BankAccountId ?? payment.BankAccountId;
				if (int.TryParse(request.DocumentNumber, out var number))
					payment.PaymentNumber = number;
				if (request.CreateKdrLine)
					WriteOff(c, payment, request.PaidDate ?? DateTime.Today, request.DocumentNumber);
				c.State.Entities.PlannedPayments.Save(payment.OrganizationId, payment);
				return null;
			});
			Post("MobilePlannedPayment/MakePlannedPaymentUnpaid", c =>
			{
				var request = c.Body<MakePlannedPaymentUnpaidRequest>() ?? throw new ApiException(400, null);
				foreach (var payment in (request.ItemIds ?? new Guid[0]).Select(x => Find(c, x)))
				{
					payment.Status = MobilePlannedPaymentStatus.Unpaid;
					DropKdrLine(c, payment, request.DeleteKdrLine);
					c.State.Entities.PlannedPayments.Save(payment.OrganizationId, payment);
				}
				return null;
			});
			Post("MobilePlannedPayment/Delete", c =>
			{
				var request = c.Body<DeletePlannedPaymentRequest>() ?? throw new ApiException(400, null);
				foreach (var payment in (request.ItemIds ?? new Guid[0]).Select(x => Find(c, x)))
				{
					DropKdrLine(c, payment, request.DeleteKdrLine);
					c.State.Entities.PlannedPayments.Delete(payment.OrganizationId, payment.Id);
				}
				return null;
			});
			Post("MobilePlannedPayment/IsPaymentOrderAvailable", c =>
			{
				var request = c.Body<IsPlannedPaymentOrderAvailableRequest>() ?? throw new ApiException(400, null);
				return UsedNumbers(c, request.BankAccountId, request.FirstNumber, request.Count, request.PlannedPaymentsIds ?? new Guid[0]);
			});
			Post("MobilePlannedPayment/GetBanksInformation", c => BanksInformation(c));
			Post("MobilePlannedPayment/Download", c =>
			{
				var request = c.Body<MobileDownloadBankPayRequest>() ?? throw new ApiException(400, null);
				var payments = (request.PaymentsIds ?? new Guid[0]).Select(x => Find(c, x)).ToArray();
				return BankFile(c, request.BankAccountId, request.FirstNumber, payments.Select(x => x.Purpose + ", " + x.Sum.ToString("0.00") + " ₽").ToArray(), request.Type == MobileDownloadBankPayRequestFileType.Pdf);
			});
			Post("MobilePlannedPayment/StartBankPay", c =>
			{
				var request = c.Body<MobileStartBankPayRequest>() ?? throw new ApiException(400, null);
				var payments = (request.PaymentsIds ?? new Guid[0]).Select(x => Find(c, x)).ToArray();
				for (var i = 0; i < payments.Length; i++)
				{
					payments[i].PaymentNumber = request.FirstNumber + i;
					payments[i].BankAccountId = request.BankAccountId;
					c.State.Entities.PlannedPayments.Save(payments[i].OrganizationId, payments[i]);
				}
				return c.State.BankPays.Start(c.Organization().Id, request.BankAccountId, payments.Select(x => (Guid?)x.Id).ToArray(), null);
			});
			Get("MobilePlannedPayment/GetBankPayStatus", c => MobileBankPayResult.Success(c.State.BankPays.Find(c.Organization().Id, c.Query("payTaskTicket")).Payments));
			Post("MobileSelfInsurance/GetUrlForSign", c =>
			{
				var request = c.Body<MobileGetUrlForSignRequest>() ?? throw new ApiException(400, null);
				var ids = request.Ids ?? new string[0];
				if (ids.Length == 0 || ids.Any(x => c.State.BankPays.WithPayment(c.Organization().Id, x) == null))
					throw new ApiException(404, null);
				var back = c.BaseUrl + "/BankSignature/Done?ids=" + string.Join(",", ids);
				return BankSite + "payments/sign?count=" + ids.Length + "&return=" + Uri.EscapeDataString(back);
			});
			Post("MobilePlannedPayment/HandlePaymentsSignature", HandlePaymentsSignature);
		}

		/// <summary>
		/// The bank's page sent the user back to the server (ResultUrl): the orders it names in ids are signed and
		/// paid (the bank's write-off comes into the money lines); an error or no ids signs none. Returns how many of the request's orders were signed.
		/// </summary>
		public static object HandlePaymentsSignature(Call c)
		{
			var request = c.Body<MobileHandlePaymentsSignatureRequest>() ?? throw new ApiException(400, null);
			var query = new Uri(request.ResultUrl ?? throw new ApiException(400, null)).Query.TrimStart('?').Split('&')
				.Select(x => x.Split(new[] { '=' }, 2)).Where(x => x.Length == 2).ToDictionary(x => x[0], x => Uri.UnescapeDataString(x[1]));
			var ids = query.ContainsKey("error") || !query.ContainsKey("ids") ? new string[0] : query["ids"].Split(',');
			var signed = 0;
			foreach (var payment in request.Payments ?? new MobileBankPayResultProcessedPayment[0])
			{
				var pay = ids.Contains(payment.RemoteId) ? c.State.BankPays.WithPayment(c.Organization().Id, payment.RemoteId) : null;
				if (pay == null)
					continue;
				signed++;
				var planned = pay.Payments.First(x => x.RemoteId == payment.RemoteId).PlannedPaymentId;
				if (planned != null)
				{
					var row = Find(c, planned.Value);
					row.Status = MobilePlannedPaymentStatus.Paid;
					WriteOff(c, row, DateTime.Today, row.PaymentNumber?.ToString());
					c.State.Entities.PlannedPayments.Save(row.OrganizationId, row);
				}
			}
			if (signed > 0)
				foreach (var pay in ids.Select(x => c.State.BankPays.WithPayment(c.Organization().Id, x)).Where(x => x != null).Distinct())
					pay.OnSigned?.Invoke(signed);
			return signed;
		}

		/// <summary>
		/// For each of the organization's accounts: the next order number of the year, and how its bank takes orders
		/// (an integrated bank takes them through the server, signing them on its page when the test said so).
		/// </summary>
		public static Dictionary<Guid, MobileSelfInsuranceBankTaskInfo> BanksInformation(Call c)
		{
			var organizationId = c.Organization().Id;
			return c.State.Entities.BankAccounts.All(organizationId).Where(x => !x.Deleted).ToDictionary(x => x.Id, x => new MobileSelfInsuranceBankTaskInfo
			{
				FirstPaymentOrderNumber = UsedNumbers(c, x.Id).DefaultIfEmpty(0).Max() + 1,
				CanDoIntegratedPay = x.IntegrationState == MobileBankAccountIntegrationStatus.Integrated,
				SupportPaymentsSignature = c.State.BankPays.SigningAccounts.Contains(x.Id),
				PaymentUrl = BankSite
			});
		}

		/// <summary>The order numbers of this year's write-offs and paid orders from the account.</summary>
		private static IEnumerable<int> UsedNumbers(Call c, Guid bankAccountId, Guid[] except = null)
		{
			var organizationId = c.Organization().Id;
			var lines = c.State.Entities.KdrLines.All(organizationId)
				.Where(x => !x.Deleted && x.IsCredit && x.BankAccountId == bankAccountId && x.Date.Year == DateTime.Today.Year)
				.Select(x => int.TryParse(x.DocumentNumber, out var n) ? n : 0);
			var orders = c.State.Entities.PlannedPayments.All(organizationId)
				.Where(x => !x.Deleted && x.BankAccountId == bankAccountId && x.PaymentNumber != null && (except == null || !except.Contains(x.Id)))
				.Select(x => x.PaymentNumber.Value);
			return lines.Concat(orders).Where(x => x > 0).Distinct();
		}

		/// <summary>Which of the numbers first .. first+count-1 the account has used this year.</summary>
		public static int[] UsedNumbers(Call c, Guid bankAccountId, int firstNumber, int count, Guid[] except)
		{
			return UsedNumbers(c, bankAccountId, except).Where(x => x >= firstNumber && x < firstNumber + count).OrderBy(x => x).ToArray();
		}

		/// <summary>The orders as a file for the bank: a PDF to print, or the text exchange file an internet bank imports.</summary>
		public static ServerFile BankFile(Call c, Guid bankAccountId, int firstNumber, string[] orders, bool pdf)
		{
			var title = "Платёжные поручения № " + firstNumber + (orders.Length > 1 ? "–" + (firstNumber + orders.Length - 1) : "");
			if (pdf)
				return Printing.Pdf(new Printout(title, orders.Length), false, false);
			var account = c.State.Entities.BankAccounts.Find(c.Organization().Id, bankAccountId) ?? throw new ApiException(404, null);
			var text = new StringBuilder("1CClientBankExchange\r\nКодировка=Windows\r\nРасчСчет=" + account.Account?.Account + "\r\n");
			for (var i = 0; i < orders.Length; i++)
				text.Append("СекцияДокумент=Платежное поручение\r\nНомер=" + (firstNumber + i) + "\r\nНазначениеПлатежа=" + orders[i] + "\r\nКонецДокумента\r\n");
			text.Append("КонецФайла\r\n");
			return new ServerFile("1c_to_kl.txt", "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text.ToString()));
		}

		/// <summary>The money line (a write-off by payment order) a paid order makes, linked to it.</summary>
		private static void WriteOff(Call c, MobilePlannedPayment payment, DateTime date, string number)
		{
			var line = new MobilePayment
			{
				Id = Guid.NewGuid(),
				OrganizationId = payment.OrganizationId,
				ContractorId = payment.ContractorId,
				ContractorBankAccountId = payment.ContractorBankAccountId,
				BankAccountId = payment.BankAccountId,
				FormOfMoney = MobileFormOfMoney.Bank,
				IsCredit = true,
				Date = date,
				Sum = payment.Sum,
				TaxSum = payment.TaxSum,
				Description = payment.Purpose,
				// The write-off of a paid order is made by the payment order (ПП) of the reference list.
				KdrDocumentTypeCode = "ПП",
				DocumentNumber = number,
				OperationTypeCode = payment.OperationTypeCode
			};
			c.State.Entities.KdrLines.Save(payment.OrganizationId, line);
			payment.KDRLineId = line.Id;
		}

		private static MobilePlannedPayment Find(Call c, Guid id)
		{
			var payment = c.State.Entities.PlannedPayments.Find(c.Organization().Id, id);
			return payment == null || payment.Deleted ? throw new ApiException(404, null) : payment;
		}

		private static void DropKdrLine(Call c, MobilePlannedPayment payment, bool deleteKdrLine)
		{
			if (payment.KDRLineId != null && deleteKdrLine)
				c.State.Entities.KdrLines.Delete(payment.OrganizationId, payment.KDRLineId.Value);
			payment.KDRLineId = null;
		}
	}

	public sealed partial class BackendServer
	{
		/// <summary>
		/// The bank of the organization's account is integrated: orders go to it through the server (the account's
		/// IntegrationState becomes Integrated); with signature, its page signs them in the app's browser.
		/// </summary>
		public void SetBankIntegration(Guid organizationId, Guid bankAccountId, bool signature)
		{
			lock (State)
			{
				var account = State.Entities.BankAccounts.Find(organizationId, bankAccountId) ?? throw new ApiException(404, null);
				account.IntegrationState = MobileBankAccountIntegrationStatus.Integrated;
				State.Entities.BankAccounts.Save(organizationId, account);
				if (signature)
					State.BankPays.SigningAccounts.Add(bankAccountId);
				else
					State.BankPays.SigningAccounts.Remove(bankAccountId);
			}
		}

		/// <summary>POST /stub/planned-payments/{organizationId}/bank-integration/{bankAccountId}?signature=true</summary>
		private object PlannedPaymentsAdmin(string method, string[] segments, Call call)
		{
			if (segments.Length == 4 && method == "POST" && segments[2] == "bank-integration" && Guid.TryParse(segments[1], out var organizationId) && Guid.TryParse(segments[3], out var bankAccountId))
			{
				SetBankIntegration(organizationId, bankAccountId, call.QueryBool("signature"));
				return null;
			}
			throw new ApiException(404, null);
		}
	}
}
