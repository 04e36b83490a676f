namespace Kontur.Elba.Mobile.Core.Business.Reconciliation
{
    /// <summary>
    /// Side of an amount, which sets its colour: Plus (income, green), Minus (expense, red) or
    /// Neutral (black). The platform view names the same values TransactionAndPayment, Income and
    /// Expense.
    /// </summary>
    public enum SumMode
    {
        Neutral,
        TransactionAndPayment = Neutral,
        Plus,
        Income = Plus,
        Minus,
        Expense = Minus
    }
}
