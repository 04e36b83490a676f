/*
 * Wraps a nullable contribution payment subtype as a combobox choice. It keeps the value as Key
 * and a caption from ContributionSubtypesHelper computed once at construction; equality comes from
 * the base Type.
 */
using System;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.Modals.Combobox
{
    public class ContributionPaymentSubtypeItemForCombobox: EnumItemForCombobox<MobileContributionPaymentSubtype?>
    {
        public string Caption { get; }
        public MobileContributionPaymentSubtype? Key { get; }
        public ContributionPaymentSubtypeItemForCombobox(MobileContributionPaymentSubtype? value) : base(value)
        {
            Key = value;
            Caption = ContributionSubtypesHelper.GetCaption(Type);
        }
    }
}
