namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
    /// <summary>
    /// Tax regime flags, of which several may be true at once, plus the current USN rate.
    /// </summary>
    public class MobileTaxData
    {
        /// <summary>
        /// ЕНВД
        /// </summary>
        public bool Envd { get; set; }

        /// <summary>
        /// УСН 6 %
        /// </summary>
        public bool Usn6 { get; set; }

        /// <summary>
        /// УСН 15%
        /// </summary>
        public bool Usn15 { get; set; }

        /// <summary>
        /// Патент
        /// </summary>
        public bool Patent { get; set; }

        /// <summary>
        /// Ставка налога, согласно текущему профилю налогообложения пользователя
        /// </summary>
        public decimal UsnTaxRate { get; set; }
    }
}
