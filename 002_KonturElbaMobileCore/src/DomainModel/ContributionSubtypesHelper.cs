using System;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
	/// <summary>
	/// Produces the display caption for a contribution subtype.
	/// </summary>
	public static class ContributionSubtypesHelper
	{
		/// <summary>
		/// Null, for no subtype, followed by every subtype in the order of their values.
		/// </summary>
		public static MobileContributionPaymentSubtype?[] GetAllContributionSubtypes { get; } =
			new MobileContributionPaymentSubtype?[] { null }
				.Concat(Enum.GetValues(typeof(MobileContributionPaymentSubtype)).Cast<MobileContributionPaymentSubtype?>().Distinct())
				.ToArray();

		/// <summary>
		/// Возвращает наименование взноса
		/// </summary>
		public static string GetCaption(MobileContributionPaymentSubtype? type)
		{
			// Both null and subtypes missing from the caption table map to "Не указан".
			return type != null && ContributionSubtypesCaptionProvider.Captions.ContainsKey(type.Value)
			    ? ContributionSubtypesCaptionProvider.Captions[type.Value] : "Не указан";
		}
	}
}
