namespace Kontur.Elba.Mobile.Core.Helpers
{
	/// <summary>
	/// The form-of-money filter choices: all payments, bank only, or cash only.
	/// </summary>
	public enum MobileFormOfMoneyForCombobox
	{
		All,
		Bank,
		Cash,
	}
}
