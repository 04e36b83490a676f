/*
 * Maps a payment tax scheme to its display title. Undefined gets a prompt to choose the tax type,
 * and any value beyond the three handled ones throws ArgumentOutOfRangeException.
 */
using System;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
	public static class PaymentsTaxSchemeHelpers
	{
		public static string GetTitle(this PaymentTaxScheme scheme)
		{
			switch (scheme)
			{
				case PaymentTaxScheme.Bzo:
					return "УСН";
				case PaymentTaxScheme.Patent:
					return "Патент";
				case PaymentTaxScheme.Undefined:
					return "Укажите тип налога";
				default:
					throw new ArgumentOutOfRangeException(nameof(scheme), scheme, null);
			}
		}
	}
}
