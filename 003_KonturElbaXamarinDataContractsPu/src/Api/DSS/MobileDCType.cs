namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS
{
    public enum MobileDCType
    {
        IfnsReport = 0,
        IonRequest = 1,
        PfrReport = 2,
        FssReport = 3,
        IfnsLetter = 4,
        Demand = 5,
        PfrLetter = 6,
        /// <summary>
        /// Исходящее письмо в ПФР
        /// </summary>
        OutgoingPfrLetter = 7,
        /// <summary>
        /// Исходящее письмо в ИФНС
        /// </summary>
        OutgoingIfnsLetter = 8,
        IfnsSpamGroupLetter = 9,
        RosstatReport = 10,
        RegisterTradingPointReport = 11,
        /// <summary>
        /// Документ на подпись от ДРК
        /// </summary>
        Submission = 12,
        PfrAncillary = 13,

        PFR = PfrReport,
        Szvm = PfrReport,
    }
}
