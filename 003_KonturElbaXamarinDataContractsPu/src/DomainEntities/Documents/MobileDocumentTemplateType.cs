/*
 * Two template kinds: Predefined is 0 and User is 1. The six aliases fold onto these two values,
 * so Elba, Fixed and Common can't be told apart from Predefined, and Extern, Standard and
 * Organization can't be told apart from User.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public enum MobileDocumentTemplateType
    {
        /// <summary>
        /// Предопределенный шаблон
        /// </summary>
        Predefined,

        /// <summary>
        /// Пользовательский шаблон
        /// </summary>
        User,

        Elba = Predefined,
        Fixed = Predefined,
        Common = Predefined,
        Extern = User,
        Standard = User,
        Organization = User,
    }
}
