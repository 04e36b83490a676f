/*
 * Runs a modal page for editing a payment order number. Init copies the incoming number and clears
 * any earlier warning. While the user types, NumberChanged waits 200 through KeyboardWaitHelper
 * and then asks the caller's callback which existing orders already use that number, turning the
 * answer into a warning. Save records the intent and closes the page, and the caller then reads
 * Output to get a Result with the NeedSave flag and the number. InitData carries the caller's
 * callbacks for the lookup and for statistics.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
	public class EditPaymentNumberViewModel : ElbaViewModel,
		IInitableModel<EditPaymentNumberViewModel.InitData>,
		IModalPage
	{
		readonly KeyboardWaitHelper keyboardWaitHelper;

		InitData data { get; set; }

		public override string Title => "Номер платёжки";
		public decimal? Number { get; set; }
		public string WarningText { get; set; }

		bool NeedSave { get; set; }
		/// <summary>
		/// Lifted comparison: a null Number gives false, so saving needs a value above zero.
		/// </summary>
		public bool CanSave => Number > default(decimal);

		public void Init(InitData data)
		{
			Number = data.Number;
			this.data = data;

			WarningText = null;
		}

		public EditPaymentNumberViewModel(KeyboardWaitHelper keyboardWaitHelper)
		{
			this.keyboardWaitHelper = keyboardWaitHelper;
		}

		public class Result
		{
			public bool NeedSave { get; set; }
			public int Number { get; set; }
		}

		public object Output()
		{
			// A null Number becomes 0, and the cast truncates fractions (12.7 gives 12). A value
			// outside the int range throws OverflowException.
			return new Result { NeedSave = NeedSave, Number = (int)(Number ?? 0) };
		}

		public IActionResult Save()
		{
			// Only Save sets the flag, so closing the page any other way leaves NeedSave false in
			// Output.
			NeedSave = true;

			data.SendStatistics("изменили номер платёжки");

			return Close();
		}

		public async Task<IActionResult> NumberChanged()
		{
			// Cleared right away so that an outdated warning is not shown during the wait.
			WarningText = null;

			return await keyboardWaitHelper.Do(200, async () => {

				if (Number != null && Number > default(decimal) && data.HaveBankAccount)
				{
					// The cast truncates any fractional part before the lookup.
					var result = await data.IsPaymentOrderAvailable((int)Number);

					// When Timeout() reports true after the lookup, the result is discarded and
					// the warning stays cleared.
					if (keyboardWaitHelper.Timeout())
						return new NoActionResult();

					// An empty result sets no warning; for example, [5, 7] produces the two-number
					// message "5 и 7".
					if (result.Length == 1)
						WarningText = $"Вы уже создавали в текущем году списание с номером {result[0]}";

					if (result.Length == 2)
						WarningText = $"Вы уже создавали в текущем году списания с номерами {result[0]} и {result[1]}";

					if (result.Length > 2)
						WarningText = $"Вы уже создавали в текущем году списания с номерами {string.Join(", ", result)}";
				}

				return new NoActionResult();
			});
		}

		public class InitData
		{
			readonly Func<int, Task<int[]>> isPaymentOrderAvailableFunc;
			readonly Action<string> sendStatistic;

			public int Number { get; }
			public bool HaveBankAccount { get; }
			public int Count { get; }

			public InitData(bool haveBankAccount, int number, int count, Func<int, Task<int[]>> isPaymentOrderAvailableFunc, Action<string> sendStatistic)
			{
				this.isPaymentOrderAvailableFunc = isPaymentOrderAvailableFunc;
				this.sendStatistic = sendStatistic;
				Number = number;
				HaveBankAccount = haveBankAccount;
				Count = count;
			}

			public async Task<int[]> IsPaymentOrderAvailable(int number)
			{
				return await isPaymentOrderAvailableFunc(number);
			}

			public void SendStatistics(string text)
			{
				sendStatistic(text);
			}
		}
	}
}
