/*
 * Records one promised contribution by id, date, promise type and sum. Year is nullable and may be
 * left unset.
 */
using System;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
	public class MobilePromisedContribution
	{
		public Guid Id { get; set; }

		public DateTime Date { get; set; }

		public MobilePromiseType Type { get; set; }

		public int? Year { get; set; }

		public decimal Sum { get; set; }
	}
}
