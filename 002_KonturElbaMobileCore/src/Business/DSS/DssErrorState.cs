namespace Kontur.Elba.Mobile.Core.Business.DSS
{
    /// <summary>
    /// Kind of failure shown on a signing error screen.
    /// </summary>
    public enum DssErrorState
    {
        Error,
        Warning,
        RequisitesWarning,
        CloudCertificateError,
        HardwareCertificateError,
        CantGetContextTypePass,
        CantConnectCryptoProvider,
        CantGetContextTypeBackground,
        CantGetContextTypeApp2App
    }
}
