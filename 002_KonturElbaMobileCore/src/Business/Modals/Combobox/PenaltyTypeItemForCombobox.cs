/*
 * Wraps a nullable penalty type as a combobox choice and maps it to a short Russian caption for
 * display.
 */
using System;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
    /// <summary>
    /// Класс: Тип штрафа.
    /// </summary>
    public class PenaltyTypeItemForCombobox : EnumItemForCombobox<MobilePenaltyType?>
    {
        /// <summary>
        /// Recomputed on each read rather than stored, which gives the same text every time because
        /// Type never changes.
        /// </summary>
        public string Caption => PenaltyTypeItemCaptionProvider.GetCaption(Type);
        public PenaltyTypeItemForCombobox(MobilePenaltyType? value) : base(value) { }
    }

    /// <summary>
    /// Хелпер: Тип штрафа.
    /// </summary>
    public static class PenaltyTypeItemCaptionProvider
    {
        /// <summary>
        /// Выдать заголовок для типа 
        /// Тип штрафа.
        /// </summary>
        public static string GetCaption(MobilePenaltyType? Type)
        {
            // A null type and any type other than the two listed both get the "not selected"
            // caption. UntimelyPaid shows the tax caption, and UntimelyPaidFixedPayment shows the
            // contribution caption.
            if (Type.HasValue)
            {
                switch (Type.Value)
                {
                    case MobilePenaltyType.UntimelyPaid:
                        return "налог";
                    case MobilePenaltyType.UntimelyPaidFixedPayment:
                        return "взнос";
                    default: return "не выбрано";
                }
            }
            else
            {
                return "не выбрано";
            }
        }
    }
}
