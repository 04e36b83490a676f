// Stand-in for the app's backend server: the mobile endpoints, by verb and path under /PublicInterface/Mobile/.
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Group;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Registration;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.InformationLogging;
using LoginResult = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login.MobileLoginResponse.Result;

namespace StubServer
{
	/// <summary>
	/// Each handler returns the response body (written as JSON), or null for an empty 200. Calls
	/// made after login need the remember token in the abonent_info cookie, else 403; calls made
	/// before login (registration, login and its second factor, install metrics, information
	/// events) do not.
	/// </summary>
	public static class MobileApi
	{
		private const string WrongCredentials = "Неверная почта или пароль";

		public static void Map(Dictionary<string, Func<Call, object>> routes)
		{
			void Get(string path, Func<Call, object> handler) => routes["GET " + path] = handler;
			void Post(string path, Func<Call, object> handler) => routes["POST " + path] = handler;

			// Access: login with its second factor, registration, password recovery.
			Post("AccessControl/MobileAuthentication/DoesUserExist", c => c.State.Accounts.Find(c.Query("email")) != null);
			Post("AccessControl/MobileAuthentication/Login", Login);
			Post("AccessControl/MobileAuthentication/CompleteSmsAuthentication", CompleteSmsAuthentication);
			Post("AccessControl/MobileAuthentication/ResendSms", ResendSms);
			Post("AccessControl/MobileAuthentication/CompletePushAuthentication", CompletePushAuthentication);
			Post("AccessControl/MobileAuthentication/ResendPush", ResendPush);
			Post("AccessControl/MobileAuthentication/RecoverPassword", RecoverPassword);
			Post("AccessControl/MobileAuthentication/PushLogout", PushLogout);
			Post("Registration/MobileRegister/Register", Register);
			Post("Registration/MobileRegisterDemo/RegisterWithDemoData", RegisterWithDemoData);
			Get("MobileAuthenticationTest/SessionIsAlive", c => c.RequireAccount() != null);
			Post("MobilePushAuthentication/ApprovePushAuthentication", ApprovePushAuthentication);

			// Push settings of this device and the account's second factor.
			Post("MobileUpdatePushNotificationSettings/Update20", UpdatePushSettings);
			Post("MobileUpdatePushNotificationSettings/TurnOnPushAuthenticationOnThisDevice", TurnOnPushAuthenticationOnThisDevice);
			Post("MobileUpdatePushNotificationSettings/DisableTwoFactorAuthentication", c =>
			{
				c.RequireAccount().SecondFactor = MobileTwoFactorAuthenticationType.None;
				return null;
			});

			// Install metrics and information events.
			Post("MobileSendUtmMetrics/AppFirstOpen", AppFirstOpen);
			Post("MobileSendUtmMetrics/UserLoginedAfterInstall", c => Metric(c, "UserLoginedAfterInstall"));
			Post("MobileSendUtmMetrics/UserRegisteredAfterInstall", c => Metric(c, "UserRegisteredAfterInstall"));
			Post("MobileInformationEvent/SaveInfo", c =>
			{
				c.State.InformationEvents.Add(c.Body<MobileLogInformationRequest>());
				return null;
			});

			// The local database: what a test-only call asked of the user's app (none unless asked), done when the app says so or uploads it.
			Get("MobileDatabaseUpload/GetLocalDatabaseAction", CommunicationsApi.GetLocalDatabaseAction);
			Post("MobileDatabaseUpload/ActionExecuted", CommunicationsApi.DatabaseActionExecuted);
			Post("MobileDatabaseUpload/UploadFile", CommunicationsApi.UploadDatabase);

			// Organizations and their requisites.
			Get("MobileOrganizations/List", OrganizationsList);
			Post("MobileEditOrganization/Save", c =>
			{
				var organization = c.Organization();
				c.State.Organizations.SaveRequisites(organization, c.Body<MobileOrganization>(), c.QueryBool("hasEmployees"));
				return null;
			});
			Get("MobilePaymentReference/Get", c =>
			{
				c.RequireAccount();
				return PaymentReferences.Load();
			});

			// Sync: the download, and the save and delete calls of the app's sync commands.
			Post("MobileGetUpdates", GetUpdates);
			Post("MobileEditDocument/Save", c =>
			{
				var data = c.Body<MobileEditDocumentViewData>();
				c.State.Entities.SaveDocument(c.Organization().Id, data.Document, data.Items);
				return null;
			});
			Post("MobileEditDocument/Delete", c =>
			{
				c.State.Entities.DeleteDocument(c.Organization().Id, c.QueryGuid("id"));
				return null;
			});
			Post("MobileEditContractor/Save", c => Save(c, c.State.Entities.Contractors));
			Get("MobileEditContractor/Delete", ContractorsApi.Delete);
			Post("MobileEditContractorBankAccount/Save", c => Save(c, c.State.Entities.ContractorBankAccounts));
			Post("MobileEditContractorBankAccount/DeleteById", c =>
			{
				Delete(c, c.State.Entities.ContractorBankAccounts, "bankAccountId");
				return BankAccountDeleteResult.Success;
			});
			Post("MobilePaymentBillRelation/Save", c => Save(c, c.State.Entities.PaymentBillRelations));
			Post("MobilePaymentBillRelation/Delete", c => Delete(c, c.State.Entities.PaymentBillRelations, "id"));
			Post("MobileEditGroup/CreateContractorGroup", c => Save(c, c.State.Entities.Groups));
			Post("MobileEditGroup/SaveGroupMapping", c =>
			{
				var request = c.Body<SaveGroupMappingRequest>();
				c.State.Entities.SaveContractorGroupMapping(c.Organization().Id, request.EntityId, request.GroupId);
				return null;
			});
			Post("MobilePlannedPayment/Save", c => Save(c, c.State.Entities.PlannedPayments));
			Post("MobileReconciliationAct/Delete", c => Delete(c, c.State.Entities.ReconciliationActs, "id"));
			Post("MobileLetter/Save", c => Save(c, c.State.Entities.Letters));
			Post("MobileLetter/MarkAsRead", c =>
			{
				c.State.Entities.MarkLetterRead(c.Organization().Id, c.QueryGuid("id"));
				return null;
			});
			Post("MobileWhatsNew/SaveItemStates", c =>
			{
				var account = c.RequireAccount();
				foreach (var state in c.Body<MobileWhatsNewItemState[]>() ?? new MobileWhatsNewItemState[0])
					c.State.Entities.SaveWhatsNewItemState(account.UserId, state);
				return null;
			});
			Post("MobileProductAutocomplete/HideAutoCompleteItem", c =>
			{
				Entities.AddTo(c.State.Entities.HiddenProductNames, c.Organization().Id, c.Query("name"));
				return null;
			});
			Post("MobileProductAutocomplete/HideUnitAutoCompleteItem", c =>
			{
				Entities.AddTo(c.State.Entities.HiddenUnitNames, c.Organization().Id, c.Query("name"));
				return null;
			});
		}

		/// <summary>An empty 200 once the caller has passed the check made for the argument.</summary>
		private static object Checked(object caller)
		{
			return null;
		}

		/// <summary>
		/// Checks e-mail and password; an account with a second factor gets a saga to finish it
		/// instead of a session.
		/// </summary>
		private static object Login(Call c)
		{
			var request = c.Body<MobileLoginRequest>() ?? new MobileLoginRequest();
			var account = c.State.Accounts.Find(request.Login);
			if (account == null || account.Password == null || account.Password != request.Password)
				return new MobileLoginResponse { AuthenticationResult = LoginResult.Failure, ErrorMessage = WrongCredentials };
			if (account.SecondFactor == MobileTwoFactorAuthenticationType.SMS)
			{
				var saga = c.State.Accounts.StartSaga(account, SagaKind.Sms);
				return new MobileLoginResponse { AuthenticationResult = LoginResult.NeedCodeSms, SagaToken = saga.Token, UserType = account.UserType };
			}
			if (account.SecondFactor == MobileTwoFactorAuthenticationType.Push)
			{
				var saga = c.State.Accounts.StartSaga(account, SagaKind.Push);
				return new MobileLoginResponse
				{
					AuthenticationResult = LoginResult.NeedToWaitPushAnswer,
					SagaToken = saga.Token,
					OtherPhonesNames = c.State.Accounts.OtherPhonesNames(account, request.DeviceHardwareId),
					UserType = account.UserType
				};
			}
			return LoggedIn(c, account);
		}

		private static MobileLoginResponse LoggedIn(Call c, Account account)
		{
			return new MobileLoginResponse
			{
				AuthenticationResult = LoginResult.Success,
				Session = c.State.Accounts.OpenSession(account),
				UserType = account.UserType
			};
		}

		private static object CompleteSmsAuthentication(Call c)
		{
			var saga = c.State.Accounts.FindSaga(c.Query("sagaToken"));
			if (saga == null || saga.Kind != SagaKind.Sms)
				return new MobileLoginResponse { AuthenticationResult = LoginResult.TimeoutError, ErrorMessage = "Время на ввод кода истекло, войдите заново" };
			if (saga.SmsCode != (c.Query("smsCode") ?? "").Trim())
				return new MobileLoginResponse { AuthenticationResult = LoginResult.Failure, ErrorMessage = "Неверный код" };
			c.State.Accounts.EndSaga(saga);
			return LoggedIn(c, saga.Account);
		}

		/// <summary>Sends a new code; the one sent before no longer works.</summary>
		private static object ResendSms(Call c)
		{
			var saga = c.State.Accounts.FindSaga(c.Query("sagaToken"));
			if (saga == null || saga.Kind != SagaKind.Sms)
				throw new ApiException(400, "Время на ввод кода истекло, войдите заново");
			saga.SmsCode = Accounts.NewSmsCode();
			return null;
		}

		/// <summary>
		/// Polled by the waiting device (by both of its push login screens at once): pending until a
		/// trusted device answers, then the session or the refusal for every poll.
		/// </summary>
		private static object CompletePushAuthentication(Call c)
		{
			var saga = c.State.Accounts.FindSaga(c.Query("sagaToken"));
			if (saga == null || saga.Kind != SagaKind.Push)
				return new MobileLoginResponse { AuthenticationResult = LoginResult.TimeoutError };
			switch (saga.State)
			{
				case SagaState.Approved:
					return LoggedIn(c, saga.Account);
				case SagaState.Rejected:
					return new MobileLoginResponse { AuthenticationResult = LoginResult.TrustedPushNotAcceptedError };
				default:
					// Still waiting: the app's push login screens poll again while the answer is NeedToWaitPushAnswer.
					return new MobileLoginResponse { AuthenticationResult = LoginResult.NeedToWaitPushAnswer, SagaToken = saga.Token };
			}
		}

		private static object ResendPush(Call c)
		{
			var saga = c.State.Accounts.FindSaga(c.Query("sagaToken"));
			if (saga == null || saga.Kind != SagaKind.Push || saga.State != SagaState.Pending)
				throw new ApiException(400, "Время на подтверждение входа истекло, войдите заново");
			return null;
		}

		/// <summary>The answer of a logged-in device of the same account to a pending push login.</summary>
		private static object ApprovePushAuthentication(Call c)
		{
			var account = c.RequireAccount();
			var saga = c.State.Accounts.FindSaga(c.Query("sagaToken"));
			if (saga == null || saga.Kind != SagaKind.Push || saga.State != SagaState.Pending || saga.Account != account)
				return MobilePushApproveResult.Timeout;
			saga.State = c.QueryBool("accessGranted") ? SagaState.Approved : SagaState.Rejected;
			return MobilePushApproveResult.Success;
		}

		private static object RecoverPassword(Call c)
		{
			if (c.State.Accounts.Find(c.Query("email")) == null)
				throw new ApiException(400, "Пользователь с таким email не найден");
			return null;
		}

		/// <summary>The device with this push token stops getting the user's pushes.</summary>
		private static object PushLogout(Call c)
		{
			Guid.TryParse(c.Query("userId"), out var userId);
			var account = c.State.Accounts.FindByUser(userId);
			var token = c.Query("deviceId");
			if (account == null || string.IsNullOrEmpty(token))
				return null;
			foreach (var device in account.Devices.Values.Where(x => x.RegistrationId == token).ToArray())
			{
				account.Devices.Remove(device.HardwareId);
				account.PushAuthDevices.Remove(device.HardwareId);
			}
			return null;
		}

		private static object Register(Call c)
		{
			var request = c.Body<MobileRegisterRequest>() ?? new MobileRegisterRequest();
			if (string.IsNullOrWhiteSpace(request.Login))
				throw new ApiException(400, "Некорректный Email");
			if (c.State.Accounts.Find(request.Login) != null)
				throw new ApiException(400, "Пользователь с таким email уже существует");
			var account = c.State.Accounts.Create(request.Login, request.Password, demo: false);
			c.State.Organizations.Create(account, request.LegalForm);
			return c.State.Accounts.OpenSession(account);
		}

		/// <summary>A demo account with one organization of the chosen legal form and nothing else.</summary>
		private static object RegisterWithDemoData(Call c)
		{
			var request = c.Body<MobileRegisterDemoRequest>() ?? new MobileRegisterDemoRequest();
			var account = c.State.Accounts.Create(null, null, demo: true);
			c.State.Organizations.Create(account, request.LegalForm);
			return c.State.Accounts.OpenSession(account);
		}

		private static object UpdatePushSettings(Call c)
		{
			var account = c.RequireAccount();
			var request = c.Body<MobileUpdatePushNotificationSettingsRequest>();
			var device = account.DeviceOf(request.DeviceHardwareId ?? "");
			device.RegistrationId = request.RegistrationId;
			device.TypesToSend = request.TypesToSend;
			device.Name = request.DeviceName;
			device.SecondName = request.DeviceSecondName;
			return null;
		}

		/// <summary>This device becomes one that confirms the account's logins by push.</summary>
		private static object TurnOnPushAuthenticationOnThisDevice(Call c)
		{
			var account = c.RequireAccount();
			var hardwareId = c.Query("deviceHardwareId") ?? "";
			account.DeviceOf(hardwareId);
			if (!account.PushAuthDevices.Contains(hardwareId))
				account.PushAuthDevices.Add(hardwareId);
			return null;
		}

		private static object AppFirstOpen(Call c)
		{
			var response = new MobileUtmSourceInfoResponse(Guid.NewGuid(), c.Query("utmSource"));
			c.State.FirstOpens[response.MetricId] = response.UtmSource;
			return response;
		}

		private static object Metric(Call c, string name)
		{
			c.State.MetricEvents.Add(name + " metricId=" + c.Query("metricId") + " userId=" + c.Query("userId"));
			return null;
		}

		private static object OrganizationsList(Call c)
		{
			var account = c.RequireAccount();
			return account.OrganizationIds
				.Select(c.State.Organizations.Find)
				.Select(c.State.Organizations.ToMini)
				.ToArray();
		}

		/// <summary>
		/// Stores the sent row under the active organization. The save calls of the sync commands
		/// all have this shape.
		/// </summary>
		private static object Save<T>(Call c, EntityTable<T> table) where T : MobileOrganizationEntity
		{
			var organizationId = c.Organization().Id;
			var row = c.Body<T>();
			row.OrganizationId = organizationId;
			table.Save(organizationId, row);
			return null;
		}

		private static object Delete<T>(Call c, EntityTable<T> table, string idName) where T : MobileEntity
		{
			table.Delete(c.Organization().Id, c.QueryGuid(idName));
			return null;
		}

		/// <summary>
		/// The organization with its billing, and every stored row changed after the revision the
		/// app holds for its type. Lists the server keeps nothing of go out empty.
		/// </summary>
		private static object GetUpdates(Call c)
		{
			var account = c.RequireAccount();
			var organization = c.Organization();
			var request = c.Body<MobileGetUpdatesRequest>() ?? new MobileGetUpdatesRequest();
			var entities = c.State.Entities;
			var id = organization.Id;
			return new MobileGetUpdatesResponse
			{
				Organization = organization.Data,
				BillingData = new MobileBillingData
				{
					Paid = organization.Paid,
					TariffLevel = organization.TariffLevel,
					CurrentTariff = organization.CurrentTariff,
					PaidTill = organization.PaidTill,
					OrganizationCount = account.OrganizationIds.Count,
					IsTrial = false,
					IsNewIpReward = false
				},
				DocumentsCountWithDeleted = entities.Documents.All(id).Count(),
				BalanceDelta = new MobileBalanceDelta { CashBalanceDelta = 0, BanksBalanceDelta = new Dictionary<Guid, decimal>() },
				HasEmployees = organization.HasEmployees,
				IsStampOrSignsUploaded = c.State.Documents.StampsUploaded.Contains(id),
				ShowTasks = c.State.Reporting.ShowTasks(id),
				SelectedCertificateType = c.State.Reporting.CertificateOf(id),
				Contractors = entities.Contractors.Since(id, request.ContractorRevision),
				Documents = entities.Documents.Since(id, request.DocumentRevision),
				DocumentItems = entities.DocumentItems.Since(id, request.DocumentItemRevision),
				KdrLines = entities.KdrLines.Since(id, request.KdrLineRevision),
				PaymentBillRelations = entities.PaymentBillRelations.Since(id, request.PaymentBillRelationRevision),
				ContractorBankAccounts = entities.ContractorBankAccounts.Since(id, request.ContractorBankAccountRevision),
				BankAccounts = entities.BankAccounts.Since(id, request.BankAccountRevision),
				Groups = entities.Groups.Since(id, request.GroupRevision),
				GroupMappings = entities.GroupMappings.Since(id, request.GroupMappingRevision),
				PlannedPayments = entities.PlannedPayments.Since(id, request.PlannedPaymentRevision),
				ReconciliationActs = entities.ReconciliationActs.Since(id, request.MobileReconciliationAct),
				Letters = entities.Letters.Since(id, request.LetterRevision),
				WhatsNewItemStates = entities.WhatsNewItemStates.Since(account.UserId, request.WhatsNewItemStateRevision),
				Deals = new MobileDeal[0],
				DocumentTemplates = c.State.Documents.Templates(id, request.DocumentTemplateRevision),
				RecognizedDocuments = c.State.Documents.Recognitions.Since(id, request.WarehouseDocumentRecognitionSagaRevision),
				Reminders = new MobileReminder[0],
				SentDocuments = c.State.Documents.SentDocuments.Since(id, request.SentDocumentRevision),
				DiadocStatuses = new MobileDocumentDiadocStatus[0],
				ChosenOnes = new MobileChosenOne[0],
				ApplicationOption = new MobileKeyValueApplicationOption[0],
				Debtors = new MobileDebtor[0],
				TurnedOnFeatures = c.State.Reporting.Features(id),
				BankSyncData = new MobileBankSyncData[0],
				CashSyncData = new MobileCashSyncData[0],
				PaymentPurposes = new MobileOperationTypeHint[0],
				IntegrationTerminatedBanksNames = new string[0],
				TwoFactorAuthenticationType = account.SecondFactor,
				UserId = account.UserId,
				UserEmail = account.Email,
				// The app reads these rates without a null check; they are the general rates
				// (6% from 1 to 6, 15% from 5 to 15), the same the app falls back to.
				RegionUsnData = new MobileRegionUsnData
				{
					Year = DateTime.Today.Year,
					Usn6 = 6,
					Usn6Min = 1,
					Usn6Max = 6,
					Usn15 = 15,
					Usn15Min = 5,
					Usn15Max = 15
				},
				LastSyncServerDate = DateTime.Now
			};
		}
	}
}
