namespace Kontur.Elba.Mobile.Core.Business.Szvm
{
    /// <summary>
    /// What the report sending error screen offers: just closing, restarting the sending, or
    /// sending the SMS code again.
    /// </summary>
    public enum SzvmProcessingErrorBehavior
    {
        CommonError,
        RestartError,
        ResendSms
    }
}
