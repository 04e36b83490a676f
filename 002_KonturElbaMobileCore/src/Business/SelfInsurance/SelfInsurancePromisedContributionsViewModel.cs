/*
 * Records the user's payments for two promised insurance contributions, SelfFfoms and
 * PfrInsuranceFixed, and saves them for a task. Init builds a PromisedContributionData for each
 * contribution from initData.Information. It prefills the sum from the promise, and the payment
 * method from the organization's default bank account, or cash when there is none. Date-picker and
 * combobox callbacks write the user's edits into those objects, and Define registers rules that
 * let hidden contributions pass. Complete checks validation, saves only the shown contributions
 * through selfInsuranceApi and opens SelfInsuranceViewModel with fresh task info; Init must run
 * first, since the other members read SelfFfoms, PfrInsuranceFixed or initData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
	public class SelfInsurancePromisedContributionsViewModel : ElbaViewModel, IInitableModel<SelfInsuranceViewModelInitInformationFull>, IDefineValidation
	{
		private readonly IGoToComboboxHelper comboboxHelper;
		private readonly OrganizationScope organizationScope;
		private readonly IDialogs dialogs;
		private readonly ISelfInsuranceApi selfInsuranceApi;
		private readonly WaitWindowHelper waitWindowHelper;
		private readonly ICurrentPlatformDetector currentPlatformDetector;

		private SelfInsuranceViewModelInitInformationFull initData;

		/// <summary>
		/// Editable state of one contribution; revalidate is the callback Cancel runs after hiding
		/// it, and this screen wires it to clear validation errors.
		/// </summary>
		public class PromisedContributionData
		{
			private readonly Action revalidate;

			public MobileFormOfMoney? FormOfMoney { get; set; }
			public Guid? BankAccountId { get; set; }
			public MobilePromisedContribution Promise { get; set; }
			public DateTime? SelectedDate { get; set; }
			public string DocumentNumber { get; set; }
			public decimal SelectedSum { get; set; }

			/// <summary>
			/// When false, the contribution adds zero to Sum, passes every validation rule and is
			/// left out of the save.
			/// </summary>
			public bool Show { get; set; }

			public string Title { get; set; }

			public string RemoveButtonTitle { get; set; }

			public string ErrorTitleGenetive { get; set; }
			public string ErrorForDateGenetive { get; set; }

			public PromisedContributionData(Action revalidate)
			{
				this.revalidate = revalidate;
			}

			/// <summary>
			/// True only when a promise exists and the user changed the sum away from it; ResetSum
			/// reads Promise.Sum, so it relies on Promise being set.
			/// </summary>
			public bool ShowResetSumButton => Promise != null && SelectedSum != Promise.Sum;

			/// <summary>
			/// The date validation rule is bound to this formatted value, not to SelectedDate
			/// directly.
			/// </summary>
			public string DateTitle => DateTimeHelpers.FormatDayMonthGenitiveYear(SelectedDate);

			public decimal GetSum()
			{
				if (!Show)
				{
					return decimal.Zero;
				}

				return SelectedSum;
			}

			public IActionResult ResetSum()
			{
				SelectedSum = Promise.Sum;

				return new NoActionResult();
			}

			/// <summary>
			/// Hides the contribution and clears errors so messages raised for it stop showing.
			/// </summary>
			public IActionResult Cancel()
			{
				Show = false;
				revalidate();

				return new NoActionResult();
			}
		}

		public override string Title => "Укажите выплаты";

		/// <summary>
		/// Set only while converting a non-null promise, so it stays false when both promises are
		/// null.
		/// </summary>
		public bool ShowBankAccountsSelector { get; private set; }

		public PromisedContributionData SelfFfoms { get; private set; }

		public string SelfFfomsBankAccountTitle => GetBankOrUMoney(SelfFfoms).ToShortTitle();

		public PromisedContributionData PfrInsuranceFixed { get; private set; }

		public string PfrInsuranceFixedBankAccountTitle => GetBankOrUMoney(PfrInsuranceFixed).ToShortTitle();

		/// <summary>
		/// Sums only shown contributions, e.g. SelfFfoms shown at 8000 with PfrInsuranceFixed
		/// hidden gives 8000.
		/// </summary>
		public decimal Sum => SelfFfoms.GetSum() + PfrInsuranceFixed.GetSum();

		public SelfInsurancePromisedContributionsViewModel(IGoToComboboxHelper comboboxHelper, OrganizationScope organizationScope, IDialogs dialogs,
			ISelfInsuranceApi selfInsuranceApi, WaitWindowHelper waitWindowHelper, ICurrentPlatformDetector currentPlatformDetector)
		{
			this.comboboxHelper = comboboxHelper;
			this.organizationScope = organizationScope;
			this.dialogs = dialogs;
			this.selfInsuranceApi = selfInsuranceApi;
			this.waitWindowHelper = waitWindowHelper;
			this.currentPlatformDetector = currentPlatformDetector;
		}

		public async Task<IActionResult> Complete()
		{
			// Validation runs before the wait window opens, ahead of any save call.
			validation.AssertValidation();

			return await waitWindowHelper.Save(async () =>
			{
				var saveData = new List<PromisedContributionSaveData>();

				if (SelfFfoms.Show)
				{
					saveData.Add(ConvertToPromisedContributionSaveData(SelfFfoms));
				}

				if (PfrInsuranceFixed.Show)
				{
					saveData.Add(ConvertToPromisedContributionSaveData(PfrInsuranceFixed));
				}

				// The array can be empty when both contributions are hidden; the welcome screen's
				// DidNotPay sends the same empty payload.
				await selfInsuranceApi.SaveSelfContributionPayment(initData.Task.Identity, saveData.ToArray());
				// Task info is fetched again after the save, so the next screen gets the updated
				// state.
				return GoTo<SelfInsuranceViewModel, SelfInsuranceViewModelInitInformationFull>(
					new SelfInsuranceViewModelInitInformationFull(await selfInsuranceApi.GetTaskInfo(initData.Task.Identity), initData.TaskListView), ScreenHistory.SkipMyself);
			});
		}

		public async Task<IActionResult> ChangeSelfFfomsDate()
		{
			return await ChangeInsuranceFixedDate(SelfFfoms, PfrInsuranceFixed);
		}

		public async Task<IActionResult> ChangePfrInsuranceFixedDate()
		{
			return await ChangeInsuranceFixedDate(PfrInsuranceFixed, SelfFfoms);
		}

		/// <summary>
		/// Writes the picked date into the edited contribution and, when the other contribution has
		/// no date yet, copies it there too. Picking a date for SelfFfoms while PfrInsuranceFixed
		/// has none fills both; an existing date on the other is kept.
		/// </summary>
		private async Task<IActionResult> ChangeInsuranceFixedDate(PromisedContributionData saveData, PromisedContributionData secondSaveData)
		{
			return await dialogs.NewDatePicker()
				.SetInitialDate(saveData.SelectedDate)
				.SetAction(date =>
				{
					saveData.SelectedDate = date;

					if (!secondSaveData.SelectedDate.HasValue)
					{
						secondSaveData.SelectedDate = date;
					}
				})
				.ShowAsync();
		}

		public async Task<IActionResult> ChangePfrInsuranceFixedPaymentMethod()
		{
			return await ChangeInsurancePaymentMethod(PfrInsuranceFixed);
		}

		public async Task<IActionResult> ChangeSelfFfomsPaymentMethod()
		{
			return await ChangeInsurancePaymentMethod(SelfFfoms);
		}

		/// <summary>
		/// Lists open RUB accounts, default first and then by creation time, with a cash entry
		/// appended last; the preselected item comes from GetBankOrUMoney and items match by Id.
		/// </summary>
		private async Task<IActionResult> ChangeInsurancePaymentMethod(PromisedContributionData saveData)
		{
			var bankAccounts =
				organizationScope.Select<BankAccount>()
					.Where(x => !x.Closed && x.CurrencyCharCode == "RUB")
					.OrderByDescending(x => x.IsDefault)
					.ThenBy(x => x.Created)
					.ToArray()
					.ToList();
			// Cash is represented as a BankAccount carrying only BankAccountHelpers.CashId, so it
			// can sit in the same list as real accounts.
			bankAccounts.Add(new BankAccount { Id = BankAccountHelpers.CashId });
			var comboboxData = new ComboboxViewModelInputData<BankAccount>
			{
				Title = "Укажите выплаты",
				Items = ComboboxDataWrapHelpers.WrapToComboboxDataWrapDictionary(bankAccounts.ToArray(), GetBankOrUMoney(saveData), (x, y) => x.Id == y.Id)
			};

			return await comboboxHelper.GoToCombobox(comboboxData, data =>
			{
				// Cash clears BankAccountId and sets Cash; a real account stores its Id with
				// NonCashless, which switches on the document number rule.
				if (data.NeedSave)
				{
					var selected = data.SelectedValue;
					if (selected.Id == BankAccountHelpers.CashId)
					{
						saveData.BankAccountId = null;
						saveData.FormOfMoney = MobileFormOfMoney.Cash;
					}
					else
					{
						saveData.BankAccountId = selected.Id;
						saveData.FormOfMoney = MobileFormOfMoney.NonCashless;
					}
				}
				// Runs even when the selection was not saved.
				validation.RevalidateIfValidated();
			});
		}

		/// <summary>
		/// Maps a contribution's method back to a BankAccount: a new cash entry for Cash, null when
		/// no account Id is set, otherwise the organization's account with that Id, or null if none
		/// matches.
		/// </summary>
		private BankAccount GetBankOrUMoney(PromisedContributionData saveData)
		{
			if (saveData.FormOfMoney == MobileFormOfMoney.Cash)
			{
				return new BankAccount { Id = BankAccountHelpers.CashId };
			}

			if (!saveData.BankAccountId.HasValue)
			{
				return null;
			}

			return organizationScope.Select<BankAccount>().SingleOrDefault(x => x.Id == saveData.BankAccountId.Value);
		}

		public void Init(SelfInsuranceViewModelInitInformationFull data)
		{
			initData = data;

			SelfFfoms = ConvertToPromisedContributionData(initData.Information.SelfFfoms);
			SelfFfoms.Title = "Медицинское страхование";
			SelfFfoms.RemoveButtonTitle = "Я не платил медицинские взносы";
			// Overrides the true set during conversion: only a promise with a sum above zero is
			// shown, and a null promise gives null > 0, which is false.
			SelfFfoms.Show = initData.Information.SelfFfoms?.Sum > 0;
			SelfFfoms.ErrorTitleGenetive = "взноса за медицинское страхование";
			SelfFfoms.ErrorForDateGenetive = "медицинское страхование";

			PfrInsuranceFixed = ConvertToPromisedContributionData(initData.Information.PfrInsuranceFixed);
			// The two titles differ only in where the line break falls; the no-break spaces keep
			// the number and words together.
			PfrInsuranceFixed.Title = currentPlatformDetector.GetPlatform() == MobilePlatform.Android
				? "Страховая часть пенсии + 1% от\u00A0дохода свыше\u00A0300\u00A0000 RUB"
				: "Страховая часть пенсии + 1%\nот\u00A0дохода свыше\u00A0300\u00A0000 RUB";
			PfrInsuranceFixed.RemoveButtonTitle = "Я не платил пенсионные взносы";
			PfrInsuranceFixed.Show = initData.Information.PfrInsuranceFixed?.Sum > 0;
			PfrInsuranceFixed.ErrorTitleGenetive = "взноса за страховую часть пенсии";
			PfrInsuranceFixed.ErrorForDateGenetive = "пенсионное страхование";
		}

		/// <summary>
		/// SelectedDate.Value needs a date; Complete calls this only for shown contributions after
		/// validation, where the date rule applies.
		/// </summary>
		private PromisedContributionSaveData ConvertToPromisedContributionSaveData(PromisedContributionData data) =>
			new PromisedContributionSaveData
			{
				SelectedSum = data.SelectedSum,
				SelectedDate = data.SelectedDate.Value,
				Promise = data.Promise,
				BankAccountId = data.BankAccountId,
				FormOfMoney = data.FormOfMoney,
				DocumentNumber = data.DocumentNumber
			};

		/// <summary>
		/// A null promise yields data with Show false and no sum, promise or payment method.
		/// Otherwise the sum starts at the promised sum, and payment defaults to the default bank
		/// account, or cash when there is none.
		/// </summary>
		private PromisedContributionData ConvertToPromisedContributionData(MobilePromisedContribution mobilePromisedContribution)
		{
			if (mobilePromisedContribution == null)
			{
				return new PromisedContributionData(() => validation.ClearErrors());
			}

			var promisedContributionData = new PromisedContributionData(() => validation.ClearErrors())
			{
				Promise = mobilePromisedContribution,
				SelectedSum = mobilePromisedContribution.Sum,
				Show = true,
			};

			var defaultBankAccount = organizationScope.GetDefaultBankAccount();
			if (defaultBankAccount != null)
			{
				promisedContributionData.FormOfMoney = MobileFormOfMoney.NonCashless;
				promisedContributionData.BankAccountId = defaultBankAccount.Id;
			}
			else
			{
				promisedContributionData.FormOfMoney = MobileFormOfMoney.Cash;
				promisedContributionData.BankAccountId = null;
			}

			// Recomputed on each non-null conversion from the same scope, so both calls give the
			// same value.
			ShowBankAccountsSelector = organizationScope.HaveAnyRubAccounts();

			return promisedContributionData;
		}

		public void Define(ValidationRules validationRules)
		{
			ValidateNumber(validationRules, () => SelfFfoms.DocumentNumber, SelfFfoms);
			ValidateNumber(validationRules, () => PfrInsuranceFixed.DocumentNumber, PfrInsuranceFixed);
			ValidateSum(validationRules, () => SelfFfoms.SelectedSum, SelfFfoms);
			ValidateSum(validationRules, () => PfrInsuranceFixed.SelectedSum, PfrInsuranceFixed);
			ValidateDate(validationRules, () => SelfFfoms.DateTitle, SelfFfoms);
			ValidateDate(validationRules, () => PfrInsuranceFixed.DateTitle, PfrInsuranceFixed);
		}

		/// <summary>
		/// Hidden contributions pass; otherwise an unfilled date title fails. The date must also
		/// lie between the promise date's day and today, both ends included, with the allowed range
		/// added to the message.
		/// </summary>
		private void ValidateDate(ValidationRules validationRules, Expression<Func<string>> validationField, PromisedContributionData promisedContributionData)
		{
			validationRules.Add(validationField, date =>
			{
				if (!promisedContributionData.Show)
				{
					return ValidationResult.Success();
				}
				var errorTitle = $"Укажите, когда вы заплатили взносы на {promisedContributionData.ErrorForDateGenetive}";
				if (date.IsNotFilled())
				{
					return ValidationResult.Error(errorTitle);
				}

				var dateLowBorder = promisedContributionData.Promise.Date;
				if (promisedContributionData.SelectedDate < dateLowBorder.Date || promisedContributionData.SelectedDate > DateTimeHelpers.Today)
				{
					return ValidationResult.Error(errorTitle + ". Дата должна быть в периоде с " + dateLowBorder.GetDDMMYYYY() + " по " + DateTimeHelpers.Today.GetDDMMYYYY());
				}

				return ValidationResult.Success();
			});
		}

		/// <summary>
		/// A number is required only for a shown contribution paid from a real account. A null
		/// BankAccountId or CashId passes without one, and so does a hidden contribution.
		/// </summary>
		private void ValidateNumber(ValidationRules validationRules, Expression<Func<string>> validationField, PromisedContributionData promisedContributionData)
		{
			validationRules.Add(validationField, value =>
			{
				if (promisedContributionData.BankAccountId == null ||
					promisedContributionData.BankAccountId == BankAccountHelpers.CashId)
				{
					return ValidationResult.Success();
				}

				if (!promisedContributionData.Show)
				{
					return ValidationResult.Success();
				}

				if (value.IsNotFilled())
				{
					return ValidationResult.Error($"Укажите номер документа {promisedContributionData.ErrorTitleGenetive}");
				}

				return ValidationResult.Success();
			});
		}

		/// <summary>
		/// For a shown contribution, 0 or less fails with the request-for-sum message and anything
		/// above 999999999999 fails as too large; e.g. 1000000000000 is rejected. A null sum
		/// matches neither comparison and passes.
		/// </summary>
		private void ValidateSum(ValidationRules validationRules, Expression<Func<decimal?>> validationField, PromisedContributionData promisedContributionData)
		{
			const long maxSum = 999999999999;
			validationRules.Add(validationField, sum =>
			{
				if (!promisedContributionData.Show)
				{
					return ValidationResult.Success();
				}

				if (sum <= (decimal)0)
				{
					return ValidationResult.Error("Укажите сумму " + promisedContributionData.ErrorTitleGenetive);
				}

				if (sum > maxSum)
				{
					return ValidationResult.Error("Слишком большая сумма " + promisedContributionData.ErrorTitleGenetive);
				}

				return ValidationResult.Success();
			});
		}
	}
}
