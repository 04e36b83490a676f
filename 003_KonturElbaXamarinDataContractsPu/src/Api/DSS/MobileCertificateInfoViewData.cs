namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS
{
    /// <summary>
    /// ValidFrom and ValidTo are strings that come preformatted by the server.
    /// </summary>
    public class MobileCertificateInfoViewData
    {
        public string Name { get; set; }

        // даты передаём как строки, чтобы получилось отформатировать их прямо на сервере
        public string ValidFrom { get; set; }
        public string ValidTo { get; set; }
    }
}
