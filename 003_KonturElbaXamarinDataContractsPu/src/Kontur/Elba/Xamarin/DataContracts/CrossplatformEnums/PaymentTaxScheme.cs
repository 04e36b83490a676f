/*
 * Tax scheme values 0 to 2 with captions. Unknown is 0 and the default value, and None and
 * Undefined alias it. UsnOnly and Bzo equal Usn (1).
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums
{
    public enum PaymentTaxScheme
    {
        [EnumMemberDesc("Unknown")] Unknown,
        [EnumMemberDesc("УСН")] Usn,
        [EnumMemberDesc("Патент")] Patent,

        None = Unknown,
        Undefined = Unknown,
        UsnOnly = Usn,
        Bzo = Usn,
    }

}
