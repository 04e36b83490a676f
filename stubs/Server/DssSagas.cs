// Stand-in for the app's backend server: the signing operations (sagas) that wait for the cloud signature in the myDSS app.
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;

namespace StubServer
{
	public partial class ServerState
	{
		public DssSagas DssSagas { get; } = new DssSagas();
	}

	/// <summary>
	/// One signing operation: what it signs (Subject: a report's task query, a letter's id ...), the step it has
	/// reached, and what the server does once the signature is made (a report is sent, letters are decrypted).
	/// </summary>
	public class DssSaga
	{
		public Guid Id { get; set; }
		public Guid OrganizationId { get; set; }
		public MobileDCType DcType { get; set; }
		public string Subject { get; set; }
		public MobileDssSagaStep Step { get; set; }
		public int RemainingMinutes { get; set; }
		public string CertificateName { get; set; }

		[Newtonsoft.Json.JsonIgnore]
		public Action<DssSaga> OnCompleted { get; set; }

		public bool Finished => Step != MobileDssSagaStep.Initiation && Step != MobileDssSagaStep.InProgress && Step != MobileDssSagaStep.RequireAdditionalDecryption;

		public MobileDssOperationStatus Status()
		{
			return new MobileDssOperationStatus { Step = Step, RemainingMinutes = RemainingMinutes, SessionConfirmationWaitTime = DssSagas.ConfirmationMinutes };
		}

		public MobileBeginDssOperationResult BeginResult()
		{
			return new MobileBeginDssOperationResult
			{
				DssSagaId = Id,
				CertificateInfo = new MobileCertificateInfoViewData
				{
					Name = CertificateName,
					ValidFrom = DateTime.Today.AddYears(-1).ToString("dd.MM.yyyy"),
					ValidTo = DateTime.Today.AddYears(1).ToString("dd.MM.yyyy")
				},
				Status = Status()
			};
		}
	}

	/// <summary>
	/// The sagas of every organization. A saga starts waiting for the user's confirmation in myDSS (Initiation); the
	/// cloud signature moves it on (a test-only call plays it): InProgress, then Completed, when its OnCompleted runs.
	/// It can be cancelled while it waits.
	/// </summary>
	public class DssSagas
	{
		public const int ConfirmationMinutes = 15;
		private readonly Dictionary<Guid, DssSaga> sagas = new Dictionary<Guid, DssSaga>();

		public DssSaga Start(Guid organizationId, MobileDCType dcType, string subject, string certificateName, Action<DssSaga> onCompleted)
		{
			var saga = new DssSaga
			{
				Id = Guid.NewGuid(),
				OrganizationId = organizationId,
				DcType = dcType,
				Subject = subject,
				Step = MobileDssSagaStep.Initiation,
				RemainingMinutes = ConfirmationMinutes,
				CertificateName = certificateName,
				OnCompleted = onCompleted
			};
			sagas[saga.Id] = saga;
			return saga;
		}

		/// <summary>The organization's saga; 404 for an unknown one or another organization's.</summary>
		public DssSaga Find(Guid organizationId, Guid id)
		{
			return sagas.TryGetValue(id, out var saga) && saga.OrganizationId == organizationId ? saga : throw new ApiException(404, null, "no such saga");
		}

		public DssSaga Find(Guid id)
		{
			return sagas.TryGetValue(id, out var saga) ? saga : throw new ApiException(404, null, "no such saga");
		}

		/// <summary>The saga of this subject that has not finished yet, or null.</summary>
		public DssSaga Running(Guid organizationId, MobileDCType dcType, string subject)
		{
			return sagas.Values.LastOrDefault(x => x.OrganizationId == organizationId && x.DcType == dcType && x.Subject == subject && !x.Finished);
		}

		public IEnumerable<DssSaga> All => sagas.Values;

		/// <summary>A saga still waiting for the confirmation is cancelled; one the signature has reached cannot be.</summary>
		public MobileDssOperationCancellationResult Cancel(DssSaga saga)
		{
			if (saga.Step != MobileDssSagaStep.Initiation)
				return new MobileDssOperationCancellationResult { CancellationStatus = MobileDssOperationCancellationStatus.CannotBeCanceled, Step = saga.Step };
			saga.Step = MobileDssSagaStep.Canceled;
			return new MobileDssOperationCancellationResult { CancellationStatus = MobileDssOperationCancellationStatus.CanceledSuccessfully, Step = saga.Step };
		}

		/// <summary>
		/// Moves the saga to the step (null: the next one, Initiation → InProgress → Completed); reaching Completed runs
		/// its OnCompleted. A finished saga stays as it is.
		/// </summary>
		public DssSaga MoveOn(DssSaga saga, MobileDssSagaStep? step)
		{
			if (saga.Finished)
				throw new ApiException(409, null, "the saga has finished: " + saga.Step);
			saga.Step = step ?? (saga.Step == MobileDssSagaStep.Initiation ? MobileDssSagaStep.InProgress : MobileDssSagaStep.Completed);
			if (saga.Step == MobileDssSagaStep.Completed)
				saga.OnCompleted?.Invoke(saga);
			return saga;
		}
	}

	public sealed partial class BackendServer
	{
		/// <summary>Every saga (of one organization when given), oldest first.</summary>
		public DssSaga[] GetDssSagas(Guid? organizationId = null)
		{
			lock (State)
				return State.DssSagas.All.Where(x => organizationId == null || x.OrganizationId == organizationId).Select(Json.Copy).ToArray();
		}

		/// <summary>
		/// Plays the cloud signature: the user confirmed in myDSS (Initiation → InProgress), the signature is made
		/// (InProgress → Completed, and the server does what the saga was for), or any step given (SessionExpired,
		/// CancelDocumentSignedByDss, UnknownError ...).
		/// </summary>
		public DssSaga MoveDssSaga(Guid sagaId, MobileDssSagaStep? step = null)
		{
			lock (State)
				return Json.Copy(State.DssSagas.MoveOn(State.DssSagas.Find(sagaId), step));
		}

		/// <summary>GET /stub/dss-sagas[?organization=ID], POST /stub/dss-sagas/{id}/move[?step=Completed].</summary>
		private object DssSagasAdmin(string method, string[] segments, Call call)
		{
			if (segments.Length == 1 && method == "GET")
				return GetDssSagas(call.Query("organization") == null ? (Guid?)null : call.QueryGuid("organization"));
			if (segments.Length == 3 && method == "POST" && segments[2] == "move" && Guid.TryParse(segments[1], out var sagaId))
				return MoveDssSaga(sagaId, call.Query("step") == null ? (MobileDssSagaStep?)null : Parse<MobileDssSagaStep>(call.Query("step")));
			throw new ApiException(404, null);
		}
	}
}
