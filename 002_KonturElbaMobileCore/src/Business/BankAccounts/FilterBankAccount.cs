/*
 * Wraps a BankAccount so that two wrappers compare by the account's field values rather than by
 * reference. Equals and GetHashCode read the same account fields, so wrappers that are equal also
 * hash alike, which lets them serve as dictionary keys or be deduplicated.
 */
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;

namespace Kontur.Elba.Mobile.Core.Business.BankAccounts
{
	public class FilterBankAccount
	{
		public BankAccount BankAccount { get; private set; }

		public FilterBankAccount(BankAccount bankAccount) => BankAccount = bankAccount;

		public override bool Equals(object obj)
		{
			if(obj == null)
				return false;
			var other = obj as FilterBankAccount;
			if(other != null)
			{
				// The same wrapper, the same account instance, or two null accounts count as equal
				// without comparing fields.
				if(ReferenceEquals(other, this) || ReferenceEquals(other.BankAccount, BankAccount)
					|| (other.BankAccount == null && BankAccount == null))
					return true;
				return BankAccountsEquals(other.BankAccount, BankAccount);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// A null account hashes to 0, which matches Equals treating two null accounts as
			// equal.
			if(BankAccount == null)
				return 0;
			unchecked
			{
				// Each step multiplies the running value by 397 and XORs in the next field, and
				// unchecked lets the product wrap on overflow instead of throwing; null strings
				// contribute 0.
				return (((((((((((((((((((((((BankAccount.IsDefault.GetHashCode() * 397)
					^ (BankAccount.Comment != null ? BankAccount.Comment.GetHashCode() : 0)) * 397) ^ BankAccount.Closed.GetHashCode()) * 397)
					^ (BankAccount.AccountNumber != null ? BankAccount.AccountNumber.GetHashCode() : 0)) * 397)
					^ (BankAccount.Bik != null ? BankAccount.Bik.GetHashCode() : 0)) * 397)
					^ (BankAccount.BankName != null ? BankAccount.BankName.GetHashCode() : 0)) * 397)
					^ (BankAccount.CorrAccount != null ? BankAccount.CorrAccount.GetHashCode() : 0)) * 397)
					^ BankAccount.ConnectedWithAlfa.GetHashCode()) * 397) ^ BankAccount.Updated.GetHashCode()) * 397)
					^ (BankAccount.CurrencyCharCode != null ? BankAccount.CurrencyCharCode.GetHashCode() : 0)) * 397)
					^ (int)BankAccount.Type) * 397) ^ BankAccount.TransitAccountId.GetHashCode()) * 397)
					^ (int)BankAccount.PaymentsTaxScheme;
			}
		}

		private bool BankAccountsEquals(BankAccount first, BankAccount second)
		{
			// Only one side can be null by now, because Equals has already returned true when both
			// are null, so a null here means unequal.
			if (first == null || second == null)
				return false;
			return first.IsDefault == second.IsDefault && string.Equals(first.Comment, second.Comment)
				&& first.Closed == second.Closed && string.Equals(first.AccountNumber, second.AccountNumber)
				&& string.Equals(first.Bik, second.Bik) && string.Equals(first.BankName, second.BankName)
				&& string.Equals(first.CorrAccount, second.CorrAccount) && first.ConnectedWithAlfa == second.ConnectedWithAlfa
				&& first.Updated == second.Updated && string.Equals(first.CurrencyCharCode, second.CurrencyCharCode)
				&& first.Type == second.Type && first.TransitAccountId.Equals(second.TransitAccountId)
				&& first.PaymentsTaxScheme == second.PaymentsTaxScheme;
		}
	}
}
