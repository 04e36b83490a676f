namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    /// <summary>
    /// A way to pay planned payments. Bank is an own bank account: a payment file to download, or
    /// a payment sent to an integrated bank; Txt and Internal name the same value.
    /// </summary>
    public enum PaymentMethodType
    {
        Bank,
        Txt = Bank,
        Internal = Bank,
        UMoney,
        CashInSberbank,
        Add,
        CreatePlannedPayment,
        DownloadDocuments,
        SelfInsurance,
        NotBank,
        PostOffice
    }
}
